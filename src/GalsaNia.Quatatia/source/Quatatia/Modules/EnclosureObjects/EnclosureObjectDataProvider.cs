/*
 * Persistence and context-menu provider for one enclosure object. It binds the object's template
 * and saved record to the park-object base under the enclosure-object entity type and action
 * names. It offers one remove button once the delete-button feature is unlocked. Removing asks for
 * confirmation when it would discard lair upgrades or remaining charges. It unregisters the object
 * from its enclosure's container before the base removal command is built.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Needs.Care;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Commands;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices.Batches;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public class EnclosureObjectDataProvider : ParkObjectDataProvider<VOEnclosureObjectTemplate, VOEnclosureObject>, IEnclosureObjectModule,
                                               IContextMenuButtonProvider
    {
        private IMessageBus _bus;
        private IUnlockManager _unlockManager;

        public EnclosureObjectDataProvider(GameEntity owner, VOEnclosureObjectTemplate template, VOEnclosureObject data, IBatchManager batchManager, IMessageBus bus, IUnlockManager unlockManager)
            : base(owner, template, data, GameEntityTypeZoo.ENCLOSURE_OBJECTS, batchManager)
        {
            // Action names for this entity kind; updateAction is also passed to the update command
            // below.
            createAction = "createEnclosureObject";
            updateAction = "updateEnclosureObject";
            removalAction = "removeEnclosureObject";
            _bus = bus;
            _unlockManager = unlockManager;
        }

        /// <summary>
        /// Set from outside; null while the object is not placed in an enclosure.
        /// </summary>
        public GameEntity EnclosureEntity { get; set; }

        #region Context Menu

        /// <summary>
        /// An iterator, so the unlock and breeding checks run when the menu enumerates the buttons,
        /// not when this is called.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.ContextMenusDeleteButton))
            {
                // The button is disabled only for a lair whose enclosure has a breeding running;
                // every other object can always be removed.
                bool removeEnabled = Template.Type != EnclosureObjectType.Lair || !Owner.GetModule<EnclosureObjectPlacableModule>().IsBreeding;
                string tt = !removeEnabled ? Loca.Get("remove_disabled_breeding_active") : Loca.Get("remove");

                yield return new ContextMenuButtonConfig
                {
                    Icon = "icon_back_to_inventory",
                    CloseOnClick = true,
                    ClickDelegate = OnRemoveClicked,
                    Priority = 5f,
                    ToolTip = tt,
                    Enabled = removeEnabled
                };
            }
        }

        private void OnRemoveClicked(ContextMenuButton button)
        {
            // The lair check comes first, so a lair with upgrades and charges shows the lair text.
            if (Template.Type == EnclosureObjectType.Lair && Data.UpgradeStage > 0)
            {
                _bus.Publish(new ShowTextMessage(this, Loca.Get("remove_lair_content"), Loca.Get("remove_enclosure_object_title"),
                                                 string.Empty, new[] { new NotificationButton(Loca.Get("alert_button_yes"),
                                                                                       delegate
                                                                                       {
                                                                                           // Removal happens only through the single "yes"
                                                                                           // button.
                                                                                           CommitEntityRemoval();
                                                                                       }, NotificationButtonType.Standard) }));
            }
            else if (Data.Charges > 0)
            {
                _bus.Publish(new ShowTextMessage(this, Loca.Get("remove_enclosure_object_content"), Loca.Get("remove_enclosure_object_title"),
                                                 string.Empty, new[] { new NotificationButton(Loca.Get("alert_button_yes"),
                                                                                       delegate
                                                                                       {
                                                                                           CommitEntityRemoval();
                                                                                       }, NotificationButtonType.Standard) }));
            }
            else
            {
                // An object with no charges and no lair upgrades is removed without a prompt.
                CommitEntityRemoval();
            }
        }

        protected override RemoveEntityCommand RemoveEntityCommand()
        {
            // Unregistering before the base command keeps the container from still listing the
            // removed object.
            if (EnclosureEntity != null)
            {
                EnclosureEntity.GetModule<EnclosureContainerModule>().UnregisterContainedEntity(Owner);
            }
            return base.RemoveEntityCommand();
        }

        #endregion

        protected override UpdateEntityCommand CreateUpdateCommand()
        {
            return new UpdateEnclosureObjectCommand(updateAction, this);
        }
    }
}
