/*
 * Input mode for petting an animal. Start focuses and zooms the camera on the animal, replaces its
 * job with a looping happy animation, plays its effect and launches a timer coroutine. That
 * coroutine shows a petting hint if the pointer has stayed put, and it ends the mode five seconds
 * after Start. Moving across cells replays the effect while the pointer is over the animal, and
 * releasing ends the mode at once. Cancel and commit stop the timer and hide the hint; CleanUp
 * also cancels the animation job and reverts the zoom.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Animals.Needs.Play;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;
using System.Collections;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Quatatia.Modules.Animals.Needs;

namespace GalsaNia.Quatatia.Modules.Animals.Input
{
    public class PetAnimalInputMode : InputMode
    {
        private IInputManager _manager;
        private AnimalPlayModule _animal;
        private IMessageBus _bus;
        /// <summary>
        /// _moved and _startCell record the first cell the pointer reaches after Start, and the
        /// timer compares the current cell with it.
        /// </summary>
        private bool _moved;
        private Cell _startCell;
        /// <summary>
        /// Kept so that cancel, commit and CleanUp can stop the same coroutine instance that Start
        /// launched.
        /// </summary>
        private IEnumerator _stopInputRoutine;

        /// <summary>
        /// Hint pin that the timer shows over the animal. Every cell change, release, cancel,
        /// commit and CleanUp hides it.
        /// </summary>
        private readonly PinConfig PET_INFO = new PinConfig("pet_info", PinBaseType.StandardPin, float.PositiveInfinity)
                                                  {
                                                      IconName = "help_gesture_petting",
                                                      Depth = 1,
                                                      LifeTime = 4,
                                                      OffsetY = 290,
                                                      PinBaseType = PinBaseType.NoPinBase
                                                  };

        public PetAnimalInputMode(AnimalPlayModule animal, IInputManager manager, IMessageBus bus)
        {
            _animal = animal;
            _manager = manager;
            _bus = bus;
        }

        public override bool ShouldScrollAtBorder
        {
            get { return false; }
        }

        public override bool IsHotZone(Cell cell)
        {
            // All cells are hot zones.
            return true;
        }

        public override void Start()
        {
            _moved = false;
            _bus.Publish(new FocusMessage(_animal.Owner.Spatial.Cell, this, true, false, null, null));
            _bus.Publish(new ZoomCameraMessage(this, ZoomType.FIXED, CameraComponent.MaxZoom));
            // The current job is cancelled first so the happy loop runs in its place.
            _animal.Owner.GetModule<AgentModule>().CancelCurrentJob();
            _animal.Owner.GetModule<AgentModule>().AddBehaviourJob(new LoopAnimationJob("default_happy"), false);
            _animal.PlayEffect();
            EnableRim();
            _stopInputRoutine = StopInput();
            ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(_stopInputRoutine);
        }

        IEnumerator StopInput()
        {
            yield return new WaitForSeconds(2f);
            // After 2 s the hint shows only if the pointer is still on its first recorded cell and
            // no other input mode has taken over. Three seconds later the mode stops itself, so
            // petting lasts at most 5 s.
            if (_currentCell == _startCell && _manager.GetCurrentInputMode() is PetAnimalInputMode)
            {
                _animal.Owner.GetModule<PinModule>().ShowPin(PET_INFO);
            }

            yield return new WaitForSeconds(3f);

            _manager.StopInputMode();
        }

        protected override void CancelInternal()
        {
            DisableRim();
        }

        protected override void CleanUp()
        {
            _animal.Owner.GetModule<AgentModule>().CancelCurrentJob();
            _bus.Publish(new ZoomCameraMessage(this, ZoomType.REVERT, 0.7f));
            // The null check covers CleanUp running before Start has launched the timer.
            if (_stopInputRoutine != null)
                ServiceLocator.Instance.GetService<ICoroutineStarter>().StopCoroutine(_stopInputRoutine);
            _animal.Owner.GetModule<PinModule>().HidePin(PET_INFO);
        }

        private void OnAnimationCompleted(AnimationResult result)
        {
            _animal.Owner.GetModule<AgentModule>().WaitForInteraction(false);
        }

        protected override void CommitInternal()
        {
            // You can't do anything wrong.
            DisableRim();
        }

        protected override void OnCurrentCellSet(Cell cell, bool changed)
        {
            base.OnCurrentCellSet(cell, changed);

            if (changed)
            {
                // The cell change only triggers the check. The hit test casts a ray from the mouse
                // through the main camera, and the effect plays only when the hit collider belongs
                // to this animal's entity.
                var ray = Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo))
                {
                    var entityComponent = hitInfo.collider.gameObject.GetComponentUpwards<GameEntityComponent>();
                    if (entityComponent != null && entityComponent.GameEntity == _animal.Owner)
                    {
                        _animal.PlayEffect();
                    }
                }

                // Only the first change is recorded.
                if (!_moved)
                {
                    _startCell = cell;
                    _moved = true;
                }

                _animal.Owner.GetModule<PinModule>().HidePin(PET_INFO);
            }
        }

        public override void SetDown(bool down, Cell cell, GameEntity entity)
        {
            base.SetDown(down, cell, entity);

            // Lifting the pointer ends petting immediately instead of waiting for the timer.
            if (!down)
            {
                _animal.Owner.GetModule<PinModule>().HidePin(PET_INFO);
                _manager.StopInputMode();
            }
        }

        private void EnableRim()
        {
        }

        private void DisableRim()
        {
            if (_stopInputRoutine != null)
                ServiceLocator.Instance.GetService<ICoroutineStarter>().StopCoroutine(_stopInputRoutine);
            _animal.Owner.GetModule<PinModule>().HidePin(PET_INFO);
        }
    }
}
