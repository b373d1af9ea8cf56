/*
 * Declares a parameterless void callback type for reaching a move target.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	public delegate void OnMoveTargetReached ();
}
