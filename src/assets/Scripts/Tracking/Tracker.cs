/*
 * Base class for nav-grid trackers. Each Update polls the target for changes and clears the result
 * when the target is untrackable. Otherwise it refloods the world's grid only when something
 * marked the tracker dirty, then raises Updated. Subclasses supply Flood and Clear, and LiveTime
 * can stop the tracker after a set span of update time.
 */
using Vectrics;

namespace Horde.Game.Tracking
{
    public abstract class Tracker
    {
        protected const int DEFAULT_SEED_MASK = -1;

        private ITrackable      _target;

        public delegate void OnTrackerStopped(Tracker tracker);
        public event OnTrackerStopped OnStopped;

        private bool _done = false;
        /// <summary>
        /// A value of zero or less disables the timeout; e.g. LiveTime 2 with dt 0.5 stops on the
        /// fifth update, when _timeAlive reaches 2.5.
        /// </summary>
        public float LiveTime = 0.0f;
        private float _timeAlive = 0.0f;

        public delegate void TrackerEventHandler(Tracker c);

        public event TrackerEventHandler Updated;

        public event TrackerEventHandler Invalidated;

        protected abstract void Flood(NavGrid nav);
        protected abstract void Clear();

        private bool _dirty = true;

        public Tracker(ITrackable target)
        {
            _target = target;
        }

        public ITrackable Target {
            get { return _target; }
            set {
                _target = value;
                Invalidate();
            }
        }

        public bool IsDone {
            get { return _done; }
        }

        public void Stop()
        {
            _done = true;
            if (OnStopped != null) { OnStopped(this); }
        }

        public virtual void Update(IWorld world, float dt)
        {
            if (_target == null) { return; }

            if (LiveTime > 0.0f) {
                _timeAlive += dt;
                if (_timeAlive > LiveTime) {
                    Stop();
                    return;
                }
            }

            // HasChanged runs before IsTrackable because some targets refresh what they track
            // inside HasChanged.
            if (_target != null && _target.HasChanged(world)) {
                _dirty = true;
            }

            if (!_target.IsTrackable()) {
                // _dirty is kept, so the flood runs as soon as the target becomes trackable again.
                Clear();
                return;
            }

            if (_dirty) {
                NavGrid nav = world.NavGrid;
                // The first reset clears earlier grid state before Flood; the second leaves the
                // world's grid reset after Flood has taken its results.
                nav.Reset();
                Flood(nav);
                nav.Reset();
                _dirty = false;

                if (Updated != null) { Updated(this); }
            }
        }

        protected void ModifyCost(NavGrid nav, ScalarGrid costs, float scale)
        {
            if (costs == null) { return; }

            foreach (var node in nav.SampleRegion(costs.Region)) {
                float co = scale * costs.Sample(node.Center);

                for (int i = 0; i < 8; ++i) {
                    if (node.Links[i].Target != null) {
                        // Adds to the existing DynamicCost, so repeated calls stack.
                        node.Links[i].DynamicCost += co;
                    }
                }
            }
        }

        public void Invalidate()
        {
            // Only marks the tracker dirty; the flood itself happens on the next Update.
            _dirty = true;
            if (Invalidated != null) {
                Invalidated(this);
            }
        }
    }
}
