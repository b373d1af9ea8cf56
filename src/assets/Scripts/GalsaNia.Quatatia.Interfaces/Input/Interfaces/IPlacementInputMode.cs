/*
 * Input mode for placing an object. It reports the occupied cells and a price, and confirmation
 * results come back as a bool through a PlacementConfirmed callback.
 */
namespace GalsaNia.Quatatia.Input.Scripts
{
	using GalsaNia.Core.Game;
	using GalsaNia.Core.Game.Input;
	using GalsaNia.Quatatia.Payment;
	using System.Collections.Generic;
	
	public delegate void PlacementConfirmed (bool confirmed);

	public interface IPlacementInputMode : IInputMode
	{
		void ConfirmPlacement (PlacementConfirmed callback);
		IEnumerable<Cell> OccupiedCells { get; }

		IBasePrice Price { get; }
    }
}
