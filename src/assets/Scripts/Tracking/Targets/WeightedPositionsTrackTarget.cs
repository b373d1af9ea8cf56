/*
 * Targets a set of positions, each carrying a penalty from a pluggable source: either a constant
 * or a value scaled from another tracker's trails. Seed passes each position's penalty as its seed
 * value, and Snap picks the position with the smallest sum of distance and penalty. HasChanged
 * always reports a change, so penalties are re-read on every update.
 */
using System.Collections.Generic;

using Vectrics;

namespace Horde.Game.Tracking.Targets
{
    public interface IPenaltySource
    {
        float GetPenalty(Vector2D pos);
    }

    public class ConstPenalty : IPenaltySource
    {
        private float _penalty;

        public ConstPenalty(float penalty)
        {
            _penalty = penalty;
        }

        public float GetPenalty(Vector2D pos)
        {
            return _penalty;
        }
    }

    public class TrailBasedPenalty : IPenaltySource
    {
        private TrailsTracker _trailsSource;
        private float _scale;

        public TrailBasedPenalty(TrailsTracker trailsSource, float scale)
        {
            _trailsSource = trailsSource;
            _scale = scale;
        }

        public float GetPenalty(Vector2D pos)
        {
            if (_trailsSource == null || _trailsSource.Trails == null) {
                return 0.0f;
            }

            // Example: scale 2 and a sampled trail vector of length 3 give a penalty of 6; with no
            // trails available, the penalty is 0.
            Vector2D v = _trailsSource.Trails.Sample(pos);
            return _scale * v.Length;
        }
    }

    public class WeightedPositionsTrackTarget : ITrackable
    {
        private IPenaltySource _penaltySource;
        private List<Vector2D> _positions;

        public WeightedPositionsTrackTarget(IEnumerable<Vector2D> positions, IPenaltySource penaltySource)
        {
            _positions = new List<Vector2D>(positions);
            _penaltySource = penaltySource;
        }

        public IPenaltySource PenaltySource {
            get { return _penaltySource; }
            set { _penaltySource = value; }
        }

        public IEnumerable<Vector2D> Positions {
            get { return _positions; }
            // Copies the sequence, so later edits to the caller's collection are not seen.
            set { _positions = new List<Vector2D>(value); }
        }

        public bool IsTrackable()
        {
            return true;
        }

        public bool HasChanged(IWorld world)
        {
            return true;
        }

        public void Seed(NavGrid nav)
        {
            foreach (Vector2D pos in _positions) {
                float p = _penaltySource.GetPenalty(pos);
                nav.Seed(pos, p);
            }
        }

        public Vector2D Snap(Vector2D pos)
        {
            Vector2D mpos = Vector2D.Zero;
            float min_dist = float.MaxValue;

            foreach (Vector2D p in _positions) {
                // Example: a position 4 away with penalty 0 scores 4 and beats one 1 away with
                // penalty 5, which scores 6.
                float d = pos.Distance(p) + _penaltySource.GetPenalty(p);

                if (d < min_dist) {
                    min_dist = d;
                    mpos = p;
                }
            }

            // An empty position list returns pos unchanged.
            if (min_dist < float.MaxValue) {
                return mpos;
            }

            return pos;
        }
    }
}
