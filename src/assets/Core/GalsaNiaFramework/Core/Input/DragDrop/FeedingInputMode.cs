/*
 * Runs the drag mode for feeding the animals of one enclosure, or for refilling its feeding
 * trough, with a bucket cursor. The constructor picks the target layer from the bucket's trough
 * flag. Start hides windows, shows a hint, subscribes to feed and trough-charge messages and shows
 * highlight arrows. While the drag runs, cell changes steer a tracker on the stage, and each feed
 * or charge message tilts the bucket through a coroutine. Commit or Cancel must follow Start,
 * because they release both subscriptions. CleanUp stops the tracker and coroutine and resets the
 * animals.
 */
using Assets.Scripts.Motion;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Animals.Needs.Food;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Animals.Needs
{
    public class FeedingInputMode : DragDropDragMode
    {
        /// <summary>
        /// Tokens from Start; both are released in Commit and Cancel.
        /// </summary>
        EnclosureDataProvider _enclosure;
        MessageSubscriptionToken _token;
        Horde.Game.Tracking.InteriorTrailsTracker _lastTracker;
        EnclosureStageModule _stage;
        int _trackerCount;
        bool _isTrough;
        MessageSubscriptionToken _troughToken;
        /// <summary>
        /// Non-null only while a tilt is running, so it also works as a guard against overlapping
        /// tilts.
        /// </summary>
        IEnumerator _currentCoroutine;
        ICoroutineStarter _coroutineStarter;

        public FeedingInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, FeedingDragDropControl controle,
            EnclosureStageModule stage) :
            base(manager, messageBus, draggedObject, cursor, controle)
        {
            _enclosure = controle.Enclosure;
            _stage = stage;
            _trackerCount = 0;
            _isTrough = controle.Bucket.IsTrough;
            _coroutineStarter = ServiceLocator.Instance.GetService<ICoroutineStarter>();

            // The mask holds one bit for the chosen layer, so hit tests see either animals or
            // troughs, never both.
            if (!_isTrough)
            {
                _layerMask = 1 << LayerMask.NameToLayer("Animals");
            }
            else
            {
                _layerMask = 1 << LayerMask.NameToLayer("Troughs");
            }
        }

        public override bool IsHotZone(Cell cell)
        {
            return false;
        }

        public override void Start()
        {
            base.Start();

            _messageBus.Publish(new HideAllWindowsMessage(this));
            _messageBus.Publish(new ShowHintMessage(this, new HintConfig("hint_feeding_input_mode", Loca.Get("hint_feeding_input_mode"), null, false)));

            _token = _messageBus.Subscribe<AnimalFeededMessage>(OnAnimalFeeded);
            _troughToken = _messageBus.Subscribe<TroughChargedMessage>(OnFeedingTroughCharged);
            UpdateHighlights();

            _cursorIcon.GetComponentInChildren<ParticleSystem>().Stop();
        }

        /// <summary>
        /// Trough mode points at the enclosure's feeding object. Otherwise it points at every
        /// animal whose food need is still active, so arrows vanish as animals are fed.
        /// </summary>
        void UpdateHighlights()
        {
            if (_isTrough)
            {
                // First requires a feeding-type object in the enclosure; with none, LINQ throws
                // InvalidOperationException.
                var trough = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedModules<EnclosureObjectDataProvider>().First(e => e.Template.Type == GalsaNia.Quatatia.Park.EnclosureObjectType.Feeding);

                _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this,
                    new GameEntity[] { trough.Owner }, null, null, new Vector3(0, 240.0f)));
            }
            else
            {
                var animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedModules<AnimalDataProvider>().Where(e => e.Data.ActiveNeeds[NeedType.Food]);

                _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this,
                    animals.Select(e => e.Owner), null, null, new Vector3(0, 240.0f)));
            }
        }

        /// <summary>
        /// Stopping the tracker comes first, so it no longer drives animals whose need-behaviour
        /// override is reset below.
        /// </summary>
        protected override void CleanUp()
        {
            StopLastTracker();
            var animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().ToList();
            foreach (var animal in animals)
            {
                animal.GetModule<AnimalDataProvider>().OverrideNeedBehaviour = false;
            }

            if (_currentCoroutine != null)
            {
                _coroutineStarter.StopCoroutine(_currentCoroutine);
            }

            // A highlight message with a null entity list replaces the arrows set by
            // UpdateHighlights.
            _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this, null, null, null, new Vector3(0, 120.0f)));
        }

        public override void Commit()
        {
            base.Commit();

            FeedingDragDropControl control = _controle as FeedingDragDropControl;

            // Only direct feeding charges here: the price shown on the bucket goes into a
            // FeedEnclosureRequest run by the payment manager. Trough mode sends no request from
            // this method.
            if (!_isTrough)
            {
                var animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
                uint feedingAmount = (uint) animals.Count();
                VOPrice price = new VOPrice(control.Bucket.PriceDisplay.Price.Amount, ((IPrice)control.Bucket.PriceDisplay.Price).Currency);

                FeedEnclosureRequest request = new FeedEnclosureRequest(price, _enclosure, control.Bucket.FoodType);
                ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(request);
            }

            // The visibility flag is false and IsTrough is left at its default, so the feeding UI
            // closes.
            _messageBus.Publish(new ToggleFeedingUIMessage(this, false, _enclosure));
            _messageBus.Publish(new HideHintMessage(this, "hint_feeding_input_mode"));
            _messageBus.Unsubscribe(_token);
            _messageBus.Unsubscribe(_troughToken);
        }

        public override void Cancel()
        {
            base.Cancel();
            // Unlike Commit, this sends no payment request and no UI toggle message.
            _messageBus.Publish(new HideHintMessage(this, "hint_feeding_input_mode"));
            _messageBus.Unsubscribe(_token);
            _messageBus.Unsubscribe(_troughToken);
        }

        /// <summary>
        /// If the pointer began its drag on another object, that drag is ended and the drag is
        /// moved to the cursor icon. Later drag events then go to the bucket.
        /// </summary>
        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            if (eventData.pointerDrag != _cursorIcon.gameObject)
            {
                ExecuteEvents.Execute(eventData.pointerDrag, eventData, ExecuteEvents.endDragHandler);

                eventData.pointerDrag = _cursorIcon.gameObject;

                ExecuteEvents.Execute(_cursorIcon.gameObject, eventData, ExecuteEvents.beginDragHandler);
            }
        }

        /// <summary>
        /// No base call, so the base class's end-drag handling is not run from here.
        /// </summary>
        public override void OnEndDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// A feed message that arrives during a tilt starts no new coroutine. The highlights are
        /// still refreshed every time, so fed animals lose their arrow.
        /// </summary>
        protected void OnAnimalFeeded(AnimalFeededMessage msg)
        {
            if (_currentCoroutine == null)
            {
                _currentCoroutine = TiltBucket(0.5f);
                _coroutineStarter.StartCoroutine(_currentCoroutine);
            }

            UpdateHighlights();
        }

        protected void OnFeedingTroughCharged(TroughChargedMessage msg)
        {
            if (_currentCoroutine == null)
            {
                _currentCoroutine = TiltBucket(0.5f);
                _coroutineStarter.StartCoroutine(_currentCoroutine);
            }
        }

        /// <summary>
        /// Turns on the animator's Feeding flag and the particle effect for the given seconds, then
        /// turns both off. Clearing _currentCoroutine at the end lets the next message start a new
        /// tilt.
        /// </summary>
        private IEnumerator TiltBucket(float duration)
        {
            var animController = _cursorIcon.GetComponent<Animator>();
            var effect = _cursorIcon.GetComponentInChildren<ParticleSystem>();

            animController.SetBool("Feeding", true);
            effect.Play();

            yield return new WaitForSeconds(duration);

            animController.SetBool("Feeding", false);
            effect.Stop();

            _currentCoroutine = null;
        }

        /// <summary>
        /// A null cell is ignored. The first real cell creates one lazy interior tracker and
        /// registers it under "playerInteracts". Later cells only move its target, so a drag keeps
        /// a single tracker.
        /// </summary>
        protected override void OnCellChanged(Cell cell)
        {
            if (cell == null)
            {
                return;
            }

            var target = new Horde.Game.Tracking.Targets.PositionTrackTarget(cell.ToWorldPos().V2());
            if (_lastTracker == null)
            {
                _lastTracker = new Horde.Game.Tracking.InteriorTrailsTracker(target, Horde.Game.Tracking.TrailsTracker.Behaviour.Lazy);
                _lastTracker.InteriorDepth = 0.5f;
                _lastTracker.OnActorReachedTarget += OnTargetReached;
                _stage.AddTracker("playerInteracts", _lastTracker);
            }
            else
            {
                _lastTracker.Target = target;
            }
        }

        /// <summary>
        /// Unhooks the reached-target handler when a tracker exists. The stage key is stopped even
        /// if no tracker was ever created.
        /// </summary>
        void StopLastTracker()
        {
            if (_lastTracker != null)
            {
                _lastTracker.OnActorReachedTarget -= OnTargetReached;
            }

            _stage.StopTracker("playerInteracts");
        }

        void OnTargetReached(Horde.Game.Tracking.TrailsTracker tracker, Horde.Game.IMovingObject actor)
        {
        }
    }
}
