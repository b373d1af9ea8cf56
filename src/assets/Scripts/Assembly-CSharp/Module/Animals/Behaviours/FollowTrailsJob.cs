/*
 * Moves an animal along the trails of a shared TrailsTracker until it reaches the tracker's
 * target. Each Update stops the job when the tracker is done, or when the animal has an active
 * need and no need override. Otherwise it takes the trail direction at the body's position and
 * drives the animal that way through the base steering, with its focus snapped onto the target. A
 * near-zero direction means arrival, which is reported back to the tracker.
 */
using Assets.Scripts.Motion;
using Horde.Game.Tracking;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Park;
using System.Linq;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Animals.Behaviours
{
    public class FollowTrailsJob : DirectedMotionJob
    {
        private TrailsTracker _tracker;
        private bool _done;
        public FollowTrailsJob(TrailsTracker tracker, AnimalMotionModule animalMotion)
            : base(animalMotion) {
            this._tracker = tracker;
        }

        public override bool IsDone(GameEntity entity, IAgentController controller)
        {
            return DoneForced || this._done;
        }

        public override void Start(GameEntity entity, IAgentController controller)
        {
            base.Start(entity, controller);
            // Resets completion so the same job instance can be started again.
            _done = false;
            controller.AAC.SetVisualState("default", null, true);
        }

        public override void Update(GameEntity entity, IAgentController controller, float dtime)
        {
            // Any active need ends the trail walk, unless the animal's data provider overrides
            // need behaviour.
            if (_tracker.IsDone || (!_animalMotion.Owner.GetModule<AnimalDataProvider>().OverrideNeedBehaviour
                && _animalMotion.Owner.GetModule<AnimalDataProvider>().Data.ActiveNeeds.Values.Any(e => e == true)))
            {
                _done = true;
                return;
            }

            // With no trails yet, the job just waits, neither moving nor finishing.
            if(_tracker.Trails == null)
                return;
            Vector2D between = TrailsTracker.Normalized(_tracker.Trails, _animalMotion.Body.Position);
            if (between.IsAlmostZero)
            {
                _done = true;
                // Tells the tracker this actor has arrived, so it can account for it.
                _tracker.ActorReachedTrackTarget(_animalMotion);
                return;
            }
            ComputeDirectedMotion(between);
            _focusPosition = _tracker.Target.Snap(_animalMotion.Body.Position);
            ApplyMotion();
        }
    }
}
