/*
 * Input mode for the ball minigame. Start hides windows, shows a hint and halts the enclosure's
 * animals. A tap sends the ball to a random free cell, and a drag that begins near the ball sends
 * it in the drag direction. Each kick points the enclosure's "playerTracker" at the ball's new
 * cell and publishes PlayedWithAnimalMessage. Commit runs PlayWithAnimalsCommand and makes the
 * animals cheer, while Cancel only gives control back to the animals' needs.
 */
using System;
using System.Linq;
using Assets.Scripts.Motion;
using Horde.Game;
using Horde.Game.Tracking;
using Horde.Game.Tracking.Targets;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Play
{
    public class PlayingInputMode : InputMode
    {
        private IMessageBus _messageBus;
        private PlayBallModule _ball;
        private EnclosureDataProvider _enclosure;
        /// <summary>
        /// Cell where a press started in the hot zone. Non-null means a drag is in progress, so the
        /// following click is treated as the drag's end.
        /// </summary>
        private Cell _referenceCell;
        private ISoundManager _soundManager;

        public PlayingInputMode(IMessageBus messageBus, PlayBallModule ball, ISoundManager soundManager)
        {
            _messageBus = messageBus;
            _ball = ball;
            _enclosure = _ball.Enclosure;
            _soundManager = soundManager;
        }

        public override bool IsHotZone(Cell cell)
        {
            return _ball.Owner.Spatial.OccupiedCells.Any((each) =>
                                                                    {
                                                                        // The .01 margin keeps a squared distance of exactly
                                                                        // 14 inside the hot zone.
                                                                        return each.DistanceSqr(cell) <= 14.01d;
                                                                    });
        }

        public override bool ShouldScrollAtBorder
        {
            get { return true; }
        }

        public override void Start()
        {
            // hide windows
            _messageBus.Publish(new HideAllWindowsMessage(this));
            _messageBus.Publish(new ShowHintMessage(this, new HintConfig("hint_playing_input_mode", Loca.Get("hint_playing_input_mode"))));
            // stop animals

            var animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();

            foreach(var animalEntity in animals)
            {
                // Each animal's current job is cancelled and its own need behaviour is overridden,
                // so the animals stand by for the minigame.
                animalEntity.GetModule<AgentModule>().CancelCurrentJob();
                animalEntity.GetModule<AnimalDataProvider>().OverrideNeedBehaviour = true;
            }
        }


        /// <summary>
        /// active=false keeps the override on while the ball is in play. happyState additionally
        /// queues a happy animation and a sound for every animal.
        /// </summary>
        private void TogglePlayNeed(bool active, bool happyState = false)
        {
            var animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();

            foreach (var animalEntity in animals)
            {
                animalEntity.GetModule<AnimalDataProvider>().OverrideNeedBehaviour = !active;

                if (happyState)
                {
                    animalEntity.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob("default_happy", null, false), true);
                    animalEntity.GetModule<AnimalDataProvider>().PlaySound();
                }
            }
        }

        protected override void CommitInternal()
        {
            var cmd = new PlayWithAnimalsCommand(_enclosure);
            cmd.Execute();
            
            TogglePlayNeed(true, true);
        }

        protected override void CancelInternal()
        {
            TogglePlayNeed(true, false);
        }

        public override void OnClicked(Cell cell)
        {
            base.OnClicked(cell);

            // A plain tap kicks the ball to a random cell, using a zero direction. After a drag,
            // only the reference cell is cleared, so the drag does not also cause a random kick.
            if (_referenceCell == null)
                ClickBall(new Vector3(0, 0, 0));
            else
                _referenceCell = null;
        }

        public override void SetDown(bool down, Cell cell, GameEntity entity)
        {
            base.SetDown(down, cell, entity);

            if(down)
            {
                if(IsHotZone(cell))
                    _referenceCell = cell;
                else
                    _referenceCell = null;
            }
            else
            {
                if(_referenceCell != null)
                    ClickBall(cell.ToWorldPos() - _referenceCell.ToWorldPos());
            }
        }

        private void ClickBall(Vector3 dir)
        {
            // Disabled after the click limit or while the fast-forward popup is open. The message
            // is published right away, not when the animation ends.
            if (_ball != null && !_ball.Disabled)
            {
                if (dir == new Vector3(0, 0, 0))
                    _ball.FindRandomFreeCell();
                else
                    _ball.FindCellInDirection(dir);

                _ball.MoveToFreeSpace();
                UpdateTracker();

                _soundManager.PlaySound("ball_drop", null, false, false);
                BallAnimationDone();
            }
        }

        /// <summary>
        /// The tracker is replaced on every kick. Stopping the old one first lets its OnStopped
        /// handler unsubscribe.
        /// </summary>
        private void UpdateTracker()
        {
            TogglePlayNeed(false);

            var target = new PositionTrackTarget(HordeBridge.V2(_ball.NextCell.ToWorldPos()));
            var tracker = new PerimeterTrailsTracker(target, TrailsTracker.Behaviour.Lazy);
            tracker.OnActorReachedTarget += OnActorReachedTrackTarget;
            tracker.OnStopped += OnTrackerStopped;
            _enclosure.Owner.GetModule<EnclosureStageModule>().StopTracker("playerTracker");
            _enclosure.Owner.GetModule<EnclosureStageModule>().AddTracker("playerTracker", tracker);
        }

        private void BallAnimationDone()
        {
            var animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
            var animal = animals.FirstOrDefault().GetModule<AnimalDataProvider>();
            // Reports the first animal in the enclosure, with AnimalReachedBall always false; this
            // needs at least one animal.
            _messageBus.Publish(new PlayedWithAnimalMessage(this, animal, false));
        }

        protected override void CleanUp()
        {
            _enclosure.Owner.GetModule<EnclosureStageModule>().StopTracker("playerTracker");
            _messageBus.Publish(new HideHintMessage(this, "hint_playing_input_mode"));
        }

        private void OnActorReachedTrackTarget(TrailsTracker tracker, IMovingObject actor)
        {
            var animalModule = actor as AnimalMotionModule;

            if (animalModule != null)
            {        
                // An animal that reaches the ball's cell plays its happy animation.
                animalModule.Owner.GetModule<Agents.AnimationModule>().PlayAnimation("default_happy", null, false);
            }
        }

        private void OnTrackerStopped(Tracker tracker)
        {
            (tracker as TrailsTracker).OnActorReachedTarget -= OnActorReachedTrackTarget;
            // Removes both handlers so a stopped tracker no longer calls back into this mode.
            tracker.OnStopped -= OnTrackerStopped;
        }
    }
}
