/*
 * Holds the data and template of one enclosure decoration and connects it to the park's context
 * menu, popularity and removal flows. The base provider receives the ENCLOSURE_DECO entity type
 * and the three action names used for its create, update and remove commands. EnclosureEntity
 * links the decoration to the enclosure that contains it, and both the remove button and the
 * removal command rely on that link. The menu type is fixed to EnclosureDecoContextMenu, and the
 * granted popularity is read from the template.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureDeco
{
    #region

    using System;
    using System.Collections.Generic;

    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Quatatia.Input.ContextMenu;
    using GalsaNia.Quatatia.Input.Scripts;
    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.Modules.Enclosures.Modules;
    using GalsaNia.Quatatia.Modules.Popularity;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Park.Commands;
    using GalsaNia.Quatatia.Park.EntityModules;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Quatatia.WebServices.Batches;

    #endregion

    public class EnclosureDecoDataProvider : ParkObjectDataProvider<VOEnclosureDecoTemplate, VOEnclosureDeco>,
                                            IEnclosureObjectModule, IContextMenuProvider, IContextMenuButtonProvider, IPopularityGranter
    {
        #region Constructors and Destructors

        public EnclosureDecoDataProvider(GameEntity owner, VOEnclosureDecoTemplate template, VOEnclosureDeco data, IBatchManager batchManager)
            : base(owner, template, data, GameEntityTypeZoo.ENCLOSURE_DECO, batchManager)
        {
            createAction = "createEnclosureDeco";
            updateAction = "updateEnclosureDeco";
            removalAction = "removeEnclosureDeco";
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set from outside. GetButtonConfig reads it directly, so it must be set before the menu
        /// is built. RemoveEntityCommand skips unregistering when it is null.
        /// </summary>
        public GameEntity EnclosureEntity { get; set; }

        /// <summary>
        /// The granted popularity equals the template value, so every instance of the same template
        /// grants the same amount.
        /// </summary>
        public int Popularity
        {
            get
            {
                return Template.Popularity;
            }
        }

        public bool AvoidContextMenuWhenHandled
        {
            get
            {
                return false;
            }
        }

        public Type ContextMenu
        {
            get
            {
                return typeof(EnclosureDecoContextMenu);
            }
        }

        #endregion

        #region Public Methods and Operators

        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            // The remove button is disabled while the containing enclosure has an active need:
            // HasActiveNeed true gives Enabled false.
            bool enabled = !this.EnclosureEntity.GetModule<EnclosureDataProvider>().HasActiveNeed;

            yield return new ContextMenuButtonConfig
                             {
                                 Icon = "icon_back_to_inventory",
                                 CloseOnClick = true,
                                 ClickDelegate = this.OnRemoveClicked,
                                 Priority = 5f,
                                 ToolTip = Loca.Get("remove"),
                                 Enabled = enabled
                             };
        }

        #endregion

        #region Methods

        private void OnRemoveClicked(ContextMenuButton button)
        {
            this.CommitEntityRemoval();
        }

        protected override RemoveEntityCommand RemoveEntityCommand()
        {
            // Removes the decoration from its enclosure's container before the base removal
            // command is built, so later contained-object lookups on that enclosure no longer
            // return it.
            if (this.EnclosureEntity != null)
            {
                this.EnclosureEntity.GetModule<EnclosureContainerModule>().UnregisterContainedEntity(Owner);
            }
            return base.RemoveEntityCommand();
        }

        protected override UpdateEntityCommand CreateUpdateCommand()
        {
            return new UpdateEnclosureDecoCommand(updateAction, this);
        }

        #endregion
    }
}
