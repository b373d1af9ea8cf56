/*
 * Reports whether a cutscene is playing and records finished cutscenes by name.
 */
namespace GalsaNia.Quatatia.Modules.Cutscenes
{
	public interface ICutsceneManager
	{
		bool IsCutscenePlaying { get; }
		
		bool IsCutsceneFinished(string name);

		void AddFinishedCutscene(string name);
	}
}
