/*
 * An input mode in which the player drags the pointer across an enclosure to lure its animals.
 * Start cancels the animals' current jobs and schedules a hint. Each change of cell moves one
 * shared trail tracker target and a wind particle effect to that cell. Releasing the pointer
 * cancels the mode, and CleanUp hides the hint, stops the tracker and removes the effect. The
 * class also acts as its own pin provider, placing the hint pin at the mouse position.
 */
using Assets.Scripts.Motion;
using Horde.Game;
using Horde.Game.Tracking;
using Horde.Game.Tracking.Targets;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Enclosures.Commands;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public class AttractAnimalsInputMode : InputMode, IPinProvider
    {
        private EnclosureStageModule _stage;

        private IInputManager _manager;

        /// <summary>
        /// The initializer's PinBaseType overrides the StandardPin passed to the constructor, so
        /// the hint shows without a pin base.
        /// </summary>
        private readonly PinConfig ANIMAL_RUN_INFO = new PinConfig("animal_run_info", PinBaseType.StandardPin, float.PositiveInfinity)
        {
            IconName = "help_gesture_running",
            Depth = 1,
            LifeTime = 12.0f,
            OffsetY = 290,
            PinBaseType = PinBaseType.NoPinBase
        };

        /// <summary>
        /// Created on the first cell change and retargeted after that, so only one
        /// "playerInteracts" tracker is registered per session.
        /// </summary>
        InteriorTrailsTracker _lastTracker;

        /// <summary>
        /// Set once the first cell arrives, so _startCell keeps the first cell rather than
        /// following the pointer.
        /// </summary>
        bool _moved;

        ParticleVisualEffect _pointerEffect;

        Cell _startCell;

        public AttractAnimalsInputMode(EnclosureStageModule stage, IInputManager manager)
        {
            _stage = stage;
            _manager = manager;
        }

        public override bool ShouldScrollAtBorder => true;

        public override bool IsHotZone(Cell cell)
        {
            return true;
        }

        public override void Start()
        {
            // Show hint after x seconds
            ServiceLocator.Instance
                .GetService<ICoroutineStarter>()
                .StartCoroutine(ShowHint());                   

            // Cancel the current jobs of all animals in the enclosure
            var animals = _stage.Owner.GetModule<EnclosureContainerModule>().GetContainedModules<Agents.AgentModule>();
            // Cancelling first frees the animals, so they can answer the tracker instead of
            // finishing earlier jobs.
            foreach (var animal in animals)
            {
                animal.CancelCurrentJob();
            }
        }

        IEnumerator ShowHint()
        {
            // Runs through the coroutine service, so the check happens two seconds after Start,
            // even if the player is still holding still.
            yield return new WaitForSeconds(2f);

            // Only if not moved away and still in the right input mode
            if (_currentCell.Distance(_startCell) <= 1.5f && _manager.GetCurrentInputMode() is AttractAnimalsInputMode)
            {
                // The hint is shown only if the pointer is still within 1.5 cells of where it
                // started and this mode is still active.
                ShowPin(ANIMAL_RUN_INFO);
            }
        }

        protected override void CancelInternal()
        {
        }

        protected override void CleanUp()
        {
            // The hint is hidden, the tracker stopped and the effect removed here too, so ending
            // the mode by any route leaves nothing behind.
            HidePin(ANIMAL_RUN_INFO);

            StopLastTracker();

            if (_pointerEffect != null)
            {
                _pointerEffect.Remove();
                _pointerEffect = null;
            }
        }

        protected override void CommitInternal()
        {
        }

        public override void SetDown(bool down, Cell cell, GameEntity entity)
        {
            base.SetDown(down, cell, entity);

            if (!down)
            {
                // Releasing the pointer always ends the mode as a cancel. There is no commit path,
                // and CommitInternal is empty.
                _manager.StopInputMode(InputModeStop.Cancel);

                if (_pointerEffect != null)
                {
                    _pointerEffect.Remove();
                    _pointerEffect = null;
                }
            }
        }

        protected override void OnCurrentCellSet(Cell cell, bool changed)
        {
            base.OnCurrentCellSet(cell, changed);

            // Repeated reports of the same cell are ignored, so the tracker, the effect and the
            // hint are touched only on real movement.
            if (cell == null || !changed)
            {
                return;
            }

            // The tracker works in 2D, so the cell's world position is reduced to a Vector2.
            var target = new PositionTrackTarget(cell.ToWorldPos().V2());

            if (_lastTracker == null)
            {
                _lastTracker = new InteriorTrailsTracker(target, TrailsTracker.Behaviour.Lazy);
                _lastTracker.InteriorDepth = 0.5f;
                _lastTracker.OnActorReachedTarget += OnTargetReached;
                // Registered under a fixed key that StopLastTracker later uses to stop it.
                _stage.AddTracker("playerInteracts", _lastTracker);
            }
            else
            {
                _lastTracker.Target = target;
            }

            if (!_moved)
            {
                _startCell = cell;
                _moved = true;
            }

            if (_pointerEffect == null)
            {
                // The effect is published once on the message bus, and after that it is only
                // moved.
                _pointerEffect = new ParticleVisualEffect(cell.CenterWorldPos(), Vector3.zero, "PointerWind");
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, _pointerEffect));
            }
            else
            {
                _pointerEffect.UpdatePosition(cell.CenterWorldPos());
            }

            // Any movement hides the hint, because the player is already dragging.
            HidePin(ANIMAL_RUN_INFO);
        }

        void StopLastTracker()
        {
            if (_lastTracker != null)
            {
                // Unsubscribes so the stopped tracker no longer calls this mode.
                _lastTracker.OnActorReachedTarget -= OnTargetReached;
            }

            _stage.StopTracker("playerInteracts");
        }

        void OnTargetReached(TrailsTracker tracker, IMovingObject actor)
        {
        }

        public void ShowPin(PinConfig config)
        {
            // The provider is set before the visibility check, so the render manager can match the
            // config to this provider.
            config.PinProvider = this;
            // A show message is published only when the pin is not visible yet, which avoids
            // duplicate pins.
            if (!PinUIRenderManager.Instance.IsPinVisible(config))
            {
                ServiceLocator.Instance.GetService<IMessageBus>()
                    .Publish(new ShowPinMessage(this, config));
            }
        }

        public virtual void HidePin(PinConfig config)
        {
            config.PinProvider = this;
            // Likewise, a hide message is sent only for a visible pin, so repeated HidePin calls
            // on each cell change cost nothing.
            if (PinUIRenderManager.Instance.IsPinVisible(config))
            {
                ServiceLocator.Instance.GetService<IMessageBus>()
                    .Publish(new HidePinMessage(this, config));
            }
        }

        public void PinClicked(PinConfig config)
        {
        }

        public float GetOffsetX()
        {
            return 0;
        }

        public float GetOffsetY()
        {
            return 0;
        }

        public Vector3 GetPinPosition()
        {
            var pos = UnityEngine.Input.mousePosition;
            // With z set to 2, the screen point turns into a world point two units in front of the
            // main camera, under the mouse cursor.
            pos.z = 2;
            pos = Camera.main.ScreenToWorldPoint(pos);
            return pos;
        }
    }
}
