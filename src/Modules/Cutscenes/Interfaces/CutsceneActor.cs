/*
 * Cutscene roles: the player and one further actor.
 */
namespace GalsaNia.Quatatia.Modules.Cutscenes
{
	public enum CutsceneActor
	{
		Player,
		Actor1
	}
}
