/*
 * Drives the Play need UI. Showing the widget spawns a ball entity in the enclosure and starts
 * PlayingInputMode with it. Every PlayedWithAnimalMessage counts as one click, up to three, and
 * each click progresses the need and shows small XP effects. After the third click the ball is
 * disabled. Hiding the widget despawns the ball. The fast-forward button offers a paid completion,
 * and XP is split evenly across the clicks with the rounding remainder given on the last one.
 */
using System;
using System.Linq;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Play
{
    public class PlayWidget : AnimalWidget
    {
        /// <summary>
        /// Localisation keys for the title and text of the fast-forward confirmation popup.
        /// </summary>
        public string AcceleratePopupTitleLocaKey;
        public string AcceleratePopupTextLocaKey;

        private PlayBallModule _currentBall;
        /// <summary>
        /// _clicksDone is reset whenever the widget is shown and capped by _numOfClicks.
        /// GetProgress and GetXpGain both read it.
        /// </summary>
        private int _clicksDone;
        private int _numOfClicks = 3;
        private ISoundManager _soundManager;

        public PlayWidget()
        { }

        override protected NeedType NeedType { get { return NeedType.Play; } }

        override protected void Init()
        {
            base.Init();

            AddSubscribtionForCleanup(_bus.Subscribe<TogglePlayUIMessage>(OnToggle));
            AddSubscribtionForCleanup(_bus.Subscribe<PlayedWithAnimalMessage>(OnPlayedWithAnimal));
        }

        protected override void registerServices()
        {
            base.registerServices();

            _soundManager = _serviceLocator.GetService<ISoundManager>();
        }

        protected override void ToggleVisible(bool visible, bool calledByInit = false)
        {
            if (visible)
                _clicksDone = 0;

            base.ToggleVisible(visible, calledByInit);

            if (visible)
            {
                // The ball must exist before the input mode is created, because PlayingInputMode
                // takes its enclosure from the ball.
                _currentBall = SpawnBall();
                ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new PlayingInputMode(_bus, _currentBall, _soundManager));

                Progress.MaxAmount = _numOfClicks;
                XpLabel.CurrentAmount = 0;
                Progress.UpdateBar();
            }
            else if (_currentBall != null && _currentBall.Owner != null)
            {
                DespawnBall();
            }
        }

        override protected void ProgressNeed(Vector3 worldPosition)
        {
            // The count is raised before the base call, so the click being handled is already
            // included in _clicksDone.
            _clicksDone++;
            base.ProgressNeed(worldPosition);

            if (_clicksDone >= _numOfClicks)
            {
                // A disabled ball ignores further kicks in PlayingInputMode.ClickBall.
                _currentBall.Disabled = true;
            }
        }

        public void OnCancel()
        {
            ToggleVisible(false, false);
            ServiceLocator.Instance.GetService<IInputManager>().StopInputMode(InputModeStop.Cancel);
        }

        private void OnToggle(TogglePlayUIMessage msg)
        {
            // The enclosure is set first because SpawnBall and GetModule read _enclosure.
            SetEnclosure(msg.Enclosure);
            ToggleVisible(msg.Visible);     
        }

        private void OnPlayedWithAnimal(PlayedWithAnimalMessage msg)
        {
            // Messages after the click limit are ignored, so no extra progress or effects occur.
            if (_clicksDone < _numOfClicks)
            {
                msg.Animal.PlaySound();
                PlaySmallXpEffects(_currentBall.Owner.Spatial.Cell.CenterWorldPos());
                ProgressNeed(_currentBall.Owner.Spatial.Cell.ToWorldPos());
            }
        }

        override protected EnclosureNeedModule GetModule()
        {
            return _enclosure.Owner.GetModule<EnclosureNeedPlayModule>();
        }

        /// <summary>
        /// Disables the ball while the popup is open. The accepted flag is shared by both
        /// callbacks: the first executes the payment and sets it, and the second re-enables the
        /// ball unless the payment went through.
        /// </summary>
        public void FastForwardButtonPressed()
        {
            var request = new AcceleratePlayingRequest(_enclosure.Owner.GetModule<EnclosureNeedPlayModule>());
            _currentBall.Disabled = true;
            var accepted = false;

            request.ShowConfirmationPopup(
                            Loca.Get(AcceleratePopupTitleLocaKey),
                            Loca.Get(AcceleratePopupTextLocaKey),
                            (INotification notification) =>
                            {
                                if (_paymentManager.ExecuteRequest(request))
                                {
                                    PlayXpEffects();
                                    accepted = true;
                                }
                            },
                            "icon_fast_forward",
                            (INotification notification) =>
                            {
                                if (!accepted)
                                    _currentBall.Disabled = false;
                            },
                            "alert_button_yes");
        }

        /// <summary>
        /// The order matters. The ball is registered in the container before FindRandomFreeCell, so
        /// its own cells count as used. FindRandomFreeCell runs only after AddModule because it
        /// reads Owner. The ball is placed without animation before it is added to the entity
        /// manager.
        /// </summary>
        private PlayBallModule SpawnBall()
        {
            var factory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<SimpleEntityFactory>();
            var ballEntity = factory.CreateEntity("minigame_play", "GameObject");
            var ballModule = new PlayBallModule(_enclosure, ServiceLocator.Instance.GetService<IStageManager>());
            ballEntity.AddModule(new EntityInteractionModule(ballEntity, _bus, ServiceLocator.Instance.GetService<IInstanceManager>(), ServiceLocator.Instance.GetService<IUnlockManager>()));            
            ballEntity.AddModule(ballModule);

            _enclosure.Owner.GetModule<EnclosureContainerModule>().RegisterContainedEntity(ballEntity);

            ballModule.FindRandomFreeCell();
            ballModule.MoveToFreeSpace(true);

            ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.AddEntity(ballEntity);

            return ballModule;
        }

        private void DespawnBall()
        {
            _currentBall.ResetPrefabPosition();
            _currentBall.Enclosure.Owner.GetModule<EnclosureContainerModule>().UnregisterContainedEntity(_currentBall.Owner);
            ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.RemoveEntity(_currentBall.Owner);
        }

        override protected int GetProgress()
        {
            return _clicksDone;
        }

        /// <summary>
        /// Play XP of the first animal multiplied by the number of animals; it needs at least one
        /// animal.
        /// </summary>
        override protected int GetMaxProgress()
        {
            return base.GetXpGain(_animals.First()) * _animals.Count();
        }

        /// <summary>
        /// Example: a base gain of 10 with 2 animals gives a maximum of 20. Clicks 1 and 2 each
        /// give 20 / 3 = 6 (integer division), and the third gives 20 - 6 × 2 = 8, so the total is
        /// exactly 20.
        /// </summary>
        override protected int GetXpGain(AnimalDataProvider animal)
        {
            if (_clicksDone < _numOfClicks)
                return (base.GetXpGain(animal) * _animals.Count()) / _numOfClicks;
            else
                return GetMaxProgress() - (base.GetXpGain(animal) * _animals.Count()) / _numOfClicks * (_clicksDone - 1);
        }
    }
}
