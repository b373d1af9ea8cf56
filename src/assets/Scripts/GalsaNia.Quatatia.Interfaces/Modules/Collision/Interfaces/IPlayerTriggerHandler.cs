/*
 * Internal callbacks for the player entering and leaving a trigger.
 */
namespace GalsaNia.Quatatia.Modules.Collision
{
	using GalsaNia.Quatatia.Park;

	internal interface IPlayerTriggerHandler
	{
		void OnPlayerEnterTrigger();

		void OnPlayerExitTrigger();
	}
}
