namespace GalsaNia.Quatatia.Modules.Collision
{
	using GalsaNia.Core.Game.Entities;
	using GalsaNia.Quatatia.Core.Entities;
	using GalsaNia.Quatatia.Park;

	internal interface IPlayerTriggerHandler
	{
		void OnPlayerEnterTrigger();

		void OnPlayerExitTrigger();
	}
}
