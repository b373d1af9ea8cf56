using System.Collections.Generic;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>The module an entity needs to be placed by the player: where it may go, and what happens when it is placed.</summary>
    public interface IPlacableModule
    {
        bool AdjustZoomToBounds { get; }

        IProductTemplate Product { get; set; }

        IUserProduct UserProduct { get; set; }

        IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons);

        IEnumerable<Cell> GetOccupiedCells();

        bool IsCellBlocked(Cell cell);

        bool MayStartPlacement();

        void PlacementStarted();

        bool PlacementCanceled();

        void PlacementCommit();

        void GetUserConfirmation(PlacementConfirmed confirmed);

        void HighlightEntities();

        void ShowRotationEfect(float targetRotation);
    }
}
