/*
 * Data module for one ground entity: it ties the entity to its template and saved data and names
 * the batch actions for creating, updating and removing grounds. It also supplies the ground
 * context menu. The menu's one button, offered once the delete feature is unlocked, removes the
 * ground through the same CommitEntityRemoval that construction uses when it replaces a ground.
 */
using System.Collections.Generic;

using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Entities;

using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Visitors;

namespace GalsaNia.Quatatia.Modules.Grounds
{
    public class GroundDataProvider : ParkObjectDataProvider<VOGroundTemplate, VOGround>, IContextMenuProvider, IContextMenuButtonProvider
    {
        IMessageBus _messageBus;
        IUnlockManager _unlockManager;

        public System.Type ContextMenu { get { return typeof(GroundContextMenu);  } }

        /// <summary>
        /// True for entities whose Y is below 20, so Y 19 gives true and Y 20 gives false.
        /// </summary>
        public bool AvoidContextMenuWhenHandled { 
			get { 
				return (this.Owner.Spatial.Y < 20);
			} 
		}

        public GroundDataProvider(GameEntity owner, VOGroundTemplate template, VOGround data, IBatchManager batchManager, IMessageBus bus, IUnlockManager unlockManager)
            : base(owner, template, data, GameEntityTypeZoo.GROUNDS, batchManager)
        {
            // Action names that the base provider passes to the batch manager for create, update
            // and removal.
            this.createAction = "createGround";
            this.updateAction = "updateGround";
            this.removalAction = "removeGround";
            _messageBus = bus;
            _unlockManager = unlockManager;
        }


        #region IContextMenuButtonProvider
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            // As an iterator, this checks the unlock only when the sequence is enumerated; while
            // the feature is locked, the sequence is empty.
            if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.ContextMenusDeleteButton))
            {
                ContextMenuButtonConfig config = new ContextMenuButtonConfig();
                config.Icon = "icon_back_to_inventory";
                config.CloseOnClick = true;
                config.ClickDelegate = RemoveGround;
                config.Priority = 5;
                config.ToolTip = Loca.Get("remove");
                yield return config;
            }
        }

        

        void RemoveGround(ContextMenuButton button)
        {
            CommitEntityRemoval();
        }
        #endregion
    }
}
