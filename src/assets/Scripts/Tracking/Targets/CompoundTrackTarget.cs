/*
 * Combines several trackables into one target that can also be edited as a collection. It counts
 * as trackable when any child is, seeds every child into the same grid, and snaps to the nearest
 * point offered by a trackable child. Its own change flag covers membership edits, and HasChanged
 * also polls each child.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Vectrics;

namespace Horde.Game.Tracking.Targets
{
    public class CompoundTrackTarget : ITrackable, System.Collections.Generic.ICollection<ITrackable>
    {
        private List<ITrackable> _trackables;
        private bool _changed = true;

        public CompoundTrackTarget(params ITrackable[] targets)
        {
            _trackables = targets.ToList();
        }

        public bool IsTrackable()
        {
            foreach (ITrackable tt in _trackables) {
                if (tt.IsTrackable()) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The loop polls every child instead of stopping at the first change, since targets such
        /// as BarricadesTrackTarget refresh their tracked state inside HasChanged.
        /// </summary>
        public bool HasChanged(IWorld world)
        {
            bool b = _changed;
            _changed = false;

            foreach (ITrackable tt in _trackables) {
                if (tt.HasChanged(world)) {
                    b = true;
                }
            }

            return b;
        }

        public void Seed(NavGrid nav)
        {
            foreach (ITrackable tt in _trackables) {
                tt.Seed(nav);
            }
        }

        public Vector2D Snap(Vector2D pos)
        {
            float min_dist = float.MaxValue;
            Vector2D min_v = Vector2D.Zero;

            foreach (ITrackable tt in _trackables) {
                if (!tt.IsTrackable()) {
                    continue;
                }
                Vector2D snapped = tt.Snap(pos);
                float d = snapped.Distance(pos);

                if (d < min_dist) {
                    min_dist = d;
                    min_v = snapped;
                }
            }

            // If no child is trackable, min_v stays Vector2D.Zero, and that value is returned.
            return min_v;
        }

        #region ICollection<ITrackable> implementation

        /// <summary>
        /// Membership edits set the flag, so the next HasChanged reports a change and
        /// Tracker.Update marks the tracker dirty.
        /// </summary>
        public void Add(ITrackable item)
        {
            _trackables.Add(item);
            _changed = true;
        }

        public void Clear()
        {
            _trackables.Clear();
            _changed = true;
        }

        public bool Contains(ITrackable item)
        {
            return _trackables.Contains(item);
        }

        public void CopyTo(ITrackable[] array, int arrayIndex)
        {
            _trackables.CopyTo(array, arrayIndex);
        }

        public int Count {
            get {
                return _trackables.Count;
            }
        }

        public bool IsReadOnly {
            get {
                return false;
            }
        }

        /// <summary>
        /// Only an actual removal sets the change flag; removing an absent item returns false and
        /// changes nothing.
        /// </summary>
        public bool Remove(ITrackable item)
        {
            if (_trackables.Remove(item)) {
                _changed = true;
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<ITrackable> implementation

        /// <summary>
        /// Enumerates the live list, so adding or removing children during enumeration makes
        /// List&lt;T&gt; throw.
        /// </summary>
        public IEnumerator<ITrackable> GetEnumerator()
        {
            return _trackables.GetEnumerator();
        }

        #endregion

        #region IEnumerable implementation

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _trackables.GetEnumerator();
        }

        #endregion
    }
}
