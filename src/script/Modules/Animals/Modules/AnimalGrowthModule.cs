/*
 * Tracks whether an animal is a baby and drives the renderer state, popularity and growing up from
 * that. An animal counts as a baby when its data has an adult time. UpdateSimulation turns it into
 * an adult once that time runs out, runs the grow command and announces the popularity change. It
 * then shows a one-off grown notification while the animal is in an enclosure and has not received
 * its adult reward. The module also offers a context-menu button that runs the gender change
 * command.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Commands;
using GalsaNia.Quatatia.Modules.Animals.Scripts;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Animals.Modules
{
    public class AnimalGrowthModule : IGameEntityModule, IPopularityGranter, ISimulationListener, IContextMenuButtonProvider
    {
        private AnimalDataProvider _dataProvider;
        private IMessageBus _bus;
        /// <summary>
        /// Limits the grown notification to once per module instance.
        /// </summary>
        private bool _growthPopupShown;
        private GameEntity _owner;
        private IBreedingManager _breedingManager;
        private IUnlockManager _unlockManager;

        public AnimalGrowthModule(AnimalDataProvider dataProvider, IMessageBus bus, IBreedingManager breedingManager, IUnlockManager unlockManager)
        {
            _dataProvider = dataProvider;
            _bus = bus;
            IsBaby = _dataProvider.Data.AdultTime != null;
            _breedingManager = breedingManager;
            _unlockManager = unlockManager;
        }

        public GameEntity Owner
        {
            get { return _owner; }
            set
            {
                _owner = value;
                if (_owner != null)
                {
                    // The render state is "baby" or the gender name in lower case. It is applied
                    // as soon as an owner is set, because SetRenderState reads Owner.
                    if (IsBaby)
                        SetRenderState("baby");
                    else
                        SetRenderState(_dataProvider.Data.Gender.ToString().ToLower());
                }
            }
        }

        public int Popularity
        {
            get
            {
                // Adds a level bonus to the template popularity and scales babies down. Example
                // with a template value of 100, level 3 and a level factor of 10: the bonus is
                // round(100 * 2 * 10 / 100) = 20, so an adult gives 120 and a baby gives floor(120
                // * baby factor). Level 1 adds nothing.
                float babyFactor = IsBaby ? Const.Get("animal_baby_popularity_factor") : 1;
                float popularity = _dataProvider.Template.Popularity;
                float levelPopularity = Mathf.Round(_dataProvider.Template.Popularity * (_dataProvider.Data.Level - 1) * Const.Get("animal_level_popularity_factor") / 100);
                return Mathf.FloorToInt(babyFactor * (popularity + levelPopularity));
            }
        }

        public bool IsBaby { get; private set; }

        public void ChangeToBaby()
        {
            IsBaby = true;
            SetRenderState("baby");
        }

        public void RefreshRenderState()
        {
            if (IsBaby)
            {
                SetRenderState("baby");
            }
            else
            {
                SetRenderState(_dataProvider.Data.Gender.ToString().ToLower());
            }
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            // Skips entities that are not whole or have no prefab instance, because the grow-up
            // effect is placed at that instance's position.
            if (Owner.CurrentState != GameEntityState.Whole || ((MeshRenderModule) Owner.Renderer).PrefabInstance == null)
            {
                return;
            }

            // Grows up only while still a baby with an adult time whose remaining seconds have
            // reached zero.
            if (IsBaby && _dataProvider.Data.AdultTime != null && _dataProvider.Data.AdultTime.GetRemainingSeconds() <= 0)
            {
                // Grow up!
                ParticleVisualEffect effect = new ParticleVisualEffect(((MeshRenderModule) Owner.Renderer).PrefabInstance.transform.position, Vector3.zero, "CleanDust");
                _bus.Publish(new EffectMessage(this, effect));
                SetRenderState(_dataProvider.Data.Gender.ToString().ToLower());
                IsBaby = false;
                new GrowAnimalCommand(_dataProvider).Execute();

                // Reports the change from the baby value to the adult value, using only the
                // template popularity without the level bonus.
                _bus.Publish(new EntityPopularityChangedMessage(this, Mathf.FloorToInt(_dataProvider.Template.Popularity * Const.Get("animal_baby_popularity_factor")), _dataProvider.Template.Popularity));
            }

            // Shown for adults in an enclosure whose adult reward has not been granted; the flag
            // stops it from repeating on later updates.
            if (_dataProvider.Data.InEnclosure && !IsBaby && !_dataProvider.Data.AdultRewardGranted && !_growthPopupShown)
            {
                _growthPopupShown = true;

                _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof (AnimalGrownNotification),
                                                                               new NotificationButton[] {},
                                                                               new AnimalGrownNotificationData {Animal = _dataProvider})));
            }
        }

        private void SetRenderState(string state)
        {
            // Writes the state only when it differs, so repeated calls leave the renderer
            // untouched.
            if (state != Owner.Renderer.State)
            {
                Owner.Renderer.State = state;
            }
        }

        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            // Yields one button only while selling is unlocked and the animal is not breeding;
            // otherwise this module adds nothing to the menu.
            if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.SellItems) && !_breedingManager.IsAnimalBreeding((MongoId) _dataProvider.Id))
            {
                ContextMenuButtonConfig config = new ContextMenuButtonConfig();
                config.Icon = _dataProvider.Data.Gender.GetSmallIcon();
                config.CloseOnClick = true;
                config.ClickDelegate = OnClick;
                config.Priority = 5;
                yield return config;
            }
        }

        private void OnClick(ContextMenuButton button)
        {
            new ChangeAnimalGenderCommand(_dataProvider).Execute();
        }
    }
}
