/*
 * Decides whether an enclosure extension can be placed. It first asks the balance provider whether
 * the player can pay one unit of the extension price, then marks as invalid each covered cell that
 * lies outside the unlocked park area or that holds a non-animal entity other than the extension
 * itself. The base class calls both hooks from RenewInvalidCellsAndReasons after every move,
 * rotation or deformation.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Animals;

class EnclosureExtensionPlacableModule : GenericEntityPlacableModule
{
    IBasePrice _extensionPrice;

    public EnclosureExtensionPlacableModule(GalsaNia.Core.Game.Entities.GameEntity entity, GalsaNia.Quatatia.Park.IInstanceManager instanceManager, GalsaNia.Quatatia.Payment.IBalanceProvider balanceProvider, IBasePrice extensionPrice, GalsaNia.Quatatia.Modules.Extension.IExtensionManager extensionManager) 
        : base(entity, instanceManager, true, balanceProvider, extensionManager)
    {
        _extensionPrice = extensionPrice;
    }

    protected override bool MayPlaceEntity()
    {
        // Any result other than PaymentFailure.None counts as unaffordable. Returning false makes
        // the base class mark every occupied cell invalid and skip FindInvalidCells.
        if (_balanceProvider.HasSufficientBalance(_extensionPrice, 1u) != GalsaNia.Quatatia.Payment.Requests.PaymentFailure.None)
        {
            _reasons.Add(NotPlacableReason.BalanceNotSufficient);
            return false;
        }

        return true;
    }

    protected override IEnumerable<Cell> FindInvalidCells()
    {
        IExtensionManager extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();

        // Both managers are fetched from the ServiceLocator here, not taken from the injected
        // fields. Animals on a cell never block, and Except removes the extension itself from the
        // list.
        var entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
        // must block outOfPark(IExtensionManager.IsPositionUnlocked) and other non-animal entities
        return _entity.Spatial.OccupiedCells.Where(each =>
            !extensionManager.IsPositionUnlocked(each.X, each.Y)
            ||
            entityManager
                .GetEntitiesAt(each)
                .Where(entity => !entity.HasModule<AnimalPlacableModule>())
                .Except(Enumerable.Repeat(_entity, 1))
                .Any()
        );
    }
}
