/*
 * Adapts one animal's saved record and its template to the park entity system, supplying the
 * create, update and removal action names and the update command used by the base data provider.
 * It also supplies the animal's context menu buttons. Removal and freeing both go through
 * ValidateAnimalRemoval, so breeding is the only reason that blocks either action. Need toggling,
 * animation playback and the AnimalMood getter share two flags: one is set while a happy animation
 * runs and the other lets callers keep the default mood despite active needs. RemoveEntityCommand
 * detaches the animal from its enclosure before the base removal command is built.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Unity.AnimationSystem;
    using GalsaNia.Quatatia.Input.ContextMenu;
    using GalsaNia.Quatatia.Input.Scripts;
    using GalsaNia.Quatatia.Modules.Agents;
    using GalsaNia.Quatatia.Modules.Animals.Commands;
    using GalsaNia.Quatatia.Modules.Animals.Input;
    using GalsaNia.Quatatia.Modules.Animals.Needs;
    using GalsaNia.Quatatia.Modules.Breeding;
    using GalsaNia.Quatatia.Modules.Construction;
    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
    using GalsaNia.Quatatia.Modules.Mongo;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.Messages;
    using GalsaNia.Quatatia.Modules.Unlocking;
    using GalsaNia.Quatatia.WebServices.Batches;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Park.Commands;
    using GalsaNia.Quatatia.Park.EntityModules;
    using GalsaNia.Quatatia.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AnimalDataProvider : ParkObjectDataProvider<VOAnimalTemplate, VOAnimal>, IEnclosureObjectModule, IContextMenuButtonProvider, IContextMenuProvider
    {
        /// <summary>
        /// Checked each time the buttons are requested, so the buttons appear as soon as the
        /// delete-button feature unlocks.
        /// </summary>
        private IUnlockManager _unlockManager;
        /// <summary>
        /// Set only when an animation that the controller actually has starts playing, and cleared
        /// by OnAnimationCompleted. While it is set, AnimalMood returns None.
        /// </summary>
        private bool _waitingForAnimationFinish;
        /// <summary>
        /// When true, AnimalMood reports Default even if needs are active. Set through ToggleNeed
        /// or the public property.
        /// </summary>
        private bool _overrideNeedBehaviour;
        private IConstructionManager _constructionManager;
        private IMessageBus _bus;

        public AnimalDataProvider(GameEntity owner, VOAnimalTemplate template, VOAnimal animal, IMessageBus bus, IBatchManager executionBatchManager, IUnlockManager unlockManager, IConstructionManager constructionManager) : base(owner, template, animal, GameEntityTypeZoo.ANIMALS, executionBatchManager)
        {
            // These action names are stored on the base provider; the update name is reused by
            // CreateUpdateCommand below.
            base.createAction = "createAnimal";
            base.updateAction = "updateAnimal";
            base.removalAction = "collectAnimalFromEnclosure";
            // The default sound key is the template id itself.
            base._defaultSound = (string) template.Id;
            this._unlockManager = unlockManager;
            this._constructionManager = constructionManager;
            this._bus = bus;
        }

        protected override UpdateEntityCommand CreateUpdateCommand()
        {
            return new UpdateAnimalCommand(base.updateAction, this);
        }

        /// <summary>
        /// Yields nothing unless the feature is unlocked; otherwise it yields a collect button and
        /// a free button, in that order. Each button's Enabled is computed as it is yielded, so
        /// both are disabled while any entry in ActiveNeeds is true.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            if (this._unlockManager.IsFeatureUnlocked(UnlockableFeature.ContextMenusDeleteButton))
            {
                ContextMenuButtonConfig config = new ContextMenuButtonConfig {
                    Icon = "icon_back_to_inventory",
                    CloseOnClick = true,
                    ClickDelegate = new ContextMenuButton.ContextMenuButtonClicked(this.OnRemoveAnimal),
                    Priority = 5f,
                    ToolTip = Loca.Get("collect_animal", new string[0]),
                    Enabled = !this.Data.ActiveNeeds.Values.Any<bool>(e => e == true)
                };
                yield return config;
                config = new ContextMenuButtonConfig {
                    Icon = "icon_free_animal",
                    CloseOnClick = true,
                    ClickDelegate = new ContextMenuButton.ContextMenuButtonClicked(this.OnFreeAnimal),
                    Priority = 5f,
                    ToolTip = Loca.Get("tt_free_animal", new string[0]),
                    Enabled = !this.Data.ActiveNeeds.Values.Any<bool>(e => e == true)
                };
                yield return config;
            }
        }

        /// <summary>
        /// Baby and BreedingCooldown do not block freeing; they open the same sell confirmation
        /// popup as None. Only Breeding shows a failure popup instead.
        /// </summary>
        private void OnFreeAnimal(ContextMenuButton button)
        {
            AnimalRemovalReason reason = this.ValidateAnimalRemoval();
            switch (reason)
            {
                case AnimalRemovalReason.None:
                case AnimalRemovalReason.Baby:
                case AnimalRemovalReason.BreedingCooldown:
                {
                    SellAnimalFromContextMenuNotificationData data = new SellAnimalFromContextMenuNotificationData();
                    data.Animal = this;
                    // The product template is looked up by "product_" plus the template id, e.g.
                    // "product_" + "lion" gives "product_lion".
                    data.Product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate("product_" + ((string) base.Template.Id));
                    NotificationConfig config = new NotificationConfig(typeof(SellAnimalFromContextMenuNotification), new NotificationButton[0], data);
                    this._bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, config));
                    break;
                }
                case AnimalRemovalReason.Breeding:
                {
                    // The localisation keys come from the lowercased enum name: Breeding gives
                    // "popup_remove_animal_failed_breeding_text" and
                    // "popup_remove_animal_failed_breeding_title".
                    string text = Loca.Get("popup_remove_animal_failed_" + reason.ToString().ToLower() + "_text", new string[0]);
                    NotificationConfig config = NotificationConfigBuilder.CreatePopupNotificationConfig(Loca.Get("popup_remove_animal_failed_" + reason.ToString().ToLower() + "_title", new string[0]), text, null, null, "icon_attention", null, "alert_button_ok");
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish<ShowPopupMessage>(new ShowPopupMessage(this, config));
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike freeing, collecting commits the removal at once with no confirmation popup,
        /// unless the animal is breeding.
        /// </summary>
        private void OnRemoveAnimal(ContextMenuButton button)
        {
            AnimalRemovalReason reason = this.ValidateAnimalRemoval();
            switch (reason)
            {
                case AnimalRemovalReason.None:
                case AnimalRemovalReason.Baby:
                case AnimalRemovalReason.BreedingCooldown:
                    this.CommitEntityRemoval();
                    break;

                case AnimalRemovalReason.Breeding:
                {
                    NotificationConfig config = NotificationConfigBuilder.CreatePopupNotificationConfig(Loca.Get("popup_remove_animal_failed_" + reason.ToString().ToLower() + "_title", new string[0]), Loca.Get("popup_remove_animal_failed_" + reason.ToString().ToLower() + "_text", new string[0]), null, null, "icon_attention", null, "alert_button_ok");
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish<ShowPopupMessage>(new ShowPopupMessage(this, config));
                    break;
                }
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins. A baby that is also breeding
        /// reports Breeding, and a baby with an active cooldown reports Baby. Null timers count as
        /// expired.
        /// </summary>
        private AnimalRemovalReason ValidateAnimalRemoval()
        {
            if (ServiceLocator.Instance.GetService<IBreedingManager>().IsAnimalBreeding((MongoId) base.Id))
            {
                return AnimalRemovalReason.Breeding;
            }
            if ((base.Data.AdultTime != null) && (base.Data.AdultTime.GetRemainingSeconds() > 0L))
            {
                return AnimalRemovalReason.Baby;
            }
            if ((base.Data.BreedingCooldown != null) && (base.Data.BreedingCooldown.GetRemainingSeconds() > 0L))
            {
                return AnimalRemovalReason.BreedingCooldown;
            }
            return AnimalRemovalReason.None;
        }

        protected override RemoveEntityCommand RemoveEntityCommand()
        {
            // Unregistering from the enclosure's container module first keeps the enclosure from
            // still listing an entity that is being removed.
            if (this.EnclosureEntity != null)
            {
                this.EnclosureEntity.GetModule<EnclosureContainerModule>().UnregisterContainedEntity(base.Owner);
            }
            return base.RemoveEntityCommand();
        }

        /// <summary>
        /// Any non-null AdultTime marks the animal as a baby here, even when its remaining seconds
        /// have reached zero. Otherwise an active cooldown is reported, then any level above 1. A
        /// level-1 adult with no cooldown falls back to the base info.
        /// </summary>
        public override IUserProductInfo GetUserProductInfo()
        {
            if (base.Data.AdultTime != null)
            {
                return new AnimalUserProductInfo { IsBaby = true, Level = base.Data.Level, AdultTimeLeft = base.Data.AdultTime.GetRemainingSeconds() };
            }
            if ((base.Data.BreedingCooldown != null) && (base.Data.BreedingCooldown.GetRemainingSeconds() > 0L))
            {
                return new AnimalUserProductInfo { Level = base.Data.Level, BreedingCooldownLeft = base.Data.BreedingCooldown.GetRemainingSeconds() };
            }
            if (base.Data.Level > 1)
            {
                return new AnimalUserProductInfo { Level = base.Data.Level };
            }
            return base.GetUserProductInfo();
        }

        /// <summary>
        /// Turning a need off with showHappyIfNeedInactive plays the sound and the happy animation,
        /// and leaves the override flag unchanged. Every other call sets the override flag to
        /// forceDefaultState. For example, ToggleNeed(Food, true) clears the override, so the
        /// animal turns Sad.
        /// </summary>
        public void ToggleNeed(NeedType needType, bool needActive, bool forceDefaultState = false, bool showHappyIfNeedInactive = true)
        {
            base.Data.ActiveNeeds[needType] = needActive;
            if (!needActive && showHappyIfNeedInactive)
            {
                this.PlaySound();
                this.PlayAnimation("default_happy");
            }
            else
            {
                this._overrideNeedBehaviour = forceDefaultState;
            }
        }

        public void PlayAnimation(string animationName)
        {
            AnimationModule module = base.Owner.GetModule<AnimationModule>();
            // If the controller is missing or lacks the named animation, nothing plays and the
            // waiting flag stays as it was.
            if ((module.Controller != null) && module.Controller.HasAnimation(animationName))
            {
                this._waitingForAnimationFinish = true;
                // The completion callback clears the waiting flag, which returns AnimalMood from
                // None to its need-based value.
                module.PlayAnimationWithCallback(animationName, new AnimationCompleteCallback(this.OnAnimationCompleted), true);
            }
        }

        private void OnAnimationCompleted(AnimationResult result)
        {
            this._waitingForAnimationFinish = false;
        }

        public int GetXpByNeedType(NeedType needType)
        {
            // Takes the XP of the first template need whose type matches.
            return base.Template.Needs.FirstOrDefault<VOAnimalNeed>(n => n.NeedType == needType).Xp;
        }

        public GameEntity EnclosureEntity { get; set; }

        /// <summary>
        /// Priority order: a running animation gives None; otherwise an active need gives Sad,
        /// unless the override is set; otherwise Default.
        /// </summary>
        public AnimalDataProvider.MoodState AnimalMood
        {
            get
            {
                if (this._waitingForAnimationFinish)
                {
                    return MoodState.None;
                }
                if (!this._overrideNeedBehaviour && this.Data.ActiveNeeds.Values.Any<bool>(e => e == true))
                {
                    return MoodState.Sad;
                }
                return MoodState.Default;
            }
        }

        public bool OverrideNeedBehaviour
        {
            get
            {
                return this._overrideNeedBehaviour;
            }
            set
            {
                this._overrideNeedBehaviour = value;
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
                return typeof(AnimalContextMenu);
            }
        }

        public enum MoodState
        {
            Sad,
            Default,
            None
        }

        private enum AnimalRemovalReason
        {
            None,
            Baby,
            Breeding,
            BreedingCooldown
        }
    }
}
