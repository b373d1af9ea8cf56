/*
 * Placement rules for an enclosure. A covered cell is invalid when it lies outside the unlocked
 * park area, or when any other entity on it lacks an IEnclosureObjectModule. The level and
 * buy-limit checks come unchanged from the base MayPlaceEntity.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Animals;

class EnclosurePlacableModule : GenericEntityPlacableModule {

	public EnclosurePlacableModule(GalsaNia.Core.Game.Entities.GameEntity entity, GalsaNia.Quatatia.Park.IInstanceManager instanceManager, GalsaNia.Quatatia.Payment.IBalanceProvider balanceProvider, GalsaNia.Quatatia.Modules.Extension.IExtensionManager extensionManager) : base(entity, instanceManager, true, balanceProvider, extensionManager)
    {
    }

	protected override IEnumerable<Cell> FindInvalidCells ()
	{
		// must block ground, enclsure or outOfPark
		return _entity.Spatial.OccupiedCells.Where (each => 
		                                            {
				// This uses GetEntitiesAt on all layers, unlike the base test, which checks only
				// the Ground and GameObject layers. Entities with an enclosure object module never
				// block.
				return !_extensionManager.IsPositionUnlocked(each.X,each.Y) || _entity.EntityManager.GetEntitiesAt (each).Any (eachInner => eachInner != _entity && !eachInner.HasModule<IEnclosureObjectModule> ());
			});
	}

    /// <summary>
    /// The empty override suppresses the base class's rotate and punch-scale tweens.
    /// </summary>
    public override void ShowRotationEfect(float targetRotation)
    {
        // enclosures do not need to be rotated
    }
}
