/*
 * Maintains a grid of vectors ("trails") in which each cell points from a nav node toward its
 * predecessor in a flood, and decides on each update whether to recompute it. Subclasses flood a
 * NavGrid with FloodTrackedRegion, size or reuse the vector grid with PrepareTrails, then fill it
 * with one of the ChartTrails overloads. Each read of Trails counts as a request, and Update uses
 * the count gathered since the previous update to decide whether to run. The static Sampler values
 * wrap the VectorGrid sampling modes for callers.
 */
using System;
using Vectrics;
using Vectrics.Utils;

namespace Horde.Game.Tracking
{
  // Abstract base class for tracking pathfinding around a moving target object
  public abstract class TrailsTracker : Tracker
  {
    public enum Behaviour
    {
      Always, // Update trails every iteration no matter what
      Lazy,   // Only iterate when trails have been queried
      Oneshot // Stop updating once trails have been calculated once
    }

    public delegate void OnActorReachedTrackTarget(TrailsTracker tracker, IMovingObject actor);
    public delegate Vector2D Sampler(VectorGrid trails, Vector2D sample);

    public event OnActorReachedTrackTarget OnActorReachedTarget;
    public int NumRequests { get { return _requestCount; } }

    /// <summary>
    /// Each read increments the counter, even when the result is null. The result is null whenever
    /// the last Update skipped the base update, so a Lazy tracker's first read after being idle
    /// gets null and causes the next Update to compute trails.
    /// </summary>
    public VectorGrid Trails {
      get {
        ++_requestCount;
        return _hasTrails ? _trails : null;
      }
    }

    public float? CostThreshold {
      get { return _costThreshold; }
      set { _costThreshold = value; Invalidate(); }
    }

    public float? DynCostScale {
      get { return _dynCostScale; }
      set { _dynCostScale = value; Invalidate(); }
    }

    public TrailsTracker(ITrackable target, Behaviour updateBehaviour) : base(target)
    {
      UpdateBehaviour = updateBehaviour;
      _requestCount = 0;
    }

    /// <summary>
    /// Raises OnActorReachedTarget with this tracker as sender, and does nothing if no handler is
    /// attached.
    /// </summary>
    public void ActorReachedTrackTarget(IMovingObject actor)
    {
      if (OnActorReachedTarget != null)
        OnActorReachedTarget(this, actor);
    }

    public override void Update(IWorld world, float dt)
    {
      // if update behaviour != Always, only update trails if we had requests
      // during the previous iteration; a oneshot tracker stops once it has trails
      _hasTrails = false;

      // Oneshot also recomputes while requests arrive. Once trails exist and an iteration passes
      // with no reads, it calls Stop.
      if (UpdateBehaviour == Behaviour.Always || _requestCount > 0) {
        _hasTrails = true;
        base.Update(world, dt);
      } else if (UpdateBehaviour == Behaviour.Oneshot && _trails != null) {
        Stop();
      }

      // Resetting here makes the count cover only the reads between two consecutive updates.
      _requestCount = 0;
    }

    protected float FloodTrackedRegion(NavGrid nav)
    {
      // If only one of the two values is set, the other defaults to an unbounded threshold or a
      // scale of 1.
      return CostThreshold != null || DynCostScale != null
        ? nav.Flood(CostThreshold ?? float.MaxValue, DynCostScale ?? 1f)
        : nav.Flood();
    }

    protected void PrepareTrails(NavGrid nav)
    {
      if (nav.FloodedRegion != null) {
        var region = nav.FloodedRegion.Value;
        // we reuse this vector grid unless we lack region coverage or memory overhang is > 3-fold
        if (_trails == null || _trails.Spacing != nav.Spacing || !_trails.Region.Contains(region) || _trails.Region.Area > 3f * region.Area) {
          region.Constrain(nav.Region);
          _trails = new VectorGrid(region, nav.Spacing);
        } else {
          // The grid is zeroed so that cells outside the new flood do not keep stale trails.
          _trails.Clear(Vector2D.Zero);
        }
      } else {
        // Both ChartTrails overloads return early in this state, before they touch the null grid.
        _trails = null;
      }
    }

    protected void ChartTrails(NavGrid nav, Func<NavNode, NavNode, Vector2D> trailMaker, bool setUnreachedToZero)
    {
      if (nav.FloodedRegion == null)
        return;

      Profiler.Push("ChartTrails(lambda)");

      // Both index ranges come from the same overlap region, so each (i, j) addresses matching
      // cells in the two grids.
      var region = _trails.Region.Intersection(nav.FloodedRegion.Value);
      var navRegion = nav.RegionIndicesClamped(region);
      var trailRegion = _trails.RegionIndicesClamped(region);

      var navStride = nav.Stride;
      var trailStride = _trails.Stride;

      // Down and Right are used as inclusive offsets, hence the <= bounds.
      for (int j = 0; j <= navRegion.Down; ++j) {
        for (int i = 0; i <= navRegion.Right; ++i) {
          var node = nav.RawData[navRegion.Start + j * navStride + i];
          var prev = node.Previous;

          // A node without Previous was not reached by the flood, and its cell keeps its current
          // value unless it is zeroed.
          if (prev == null && !setUnreachedToZero)
            continue;

          var trail = prev == null ? Vector2D.Zero : trailMaker(prev, node);
          _trails.RawData[trailRegion.Start + j * trailStride + i] = trail;
        }
      }

      Profiler.Pop();
    }

    protected void ChartTrails(NavGrid nav, float maxCost, bool setUnreachedToZero = true, float scale = 1f)
    {
      ChartTrails(nav, (NavNode from, NavNode node) => {
        // For example, with maxCost 10, a predecessor with TotalCost 5 gives length 0.5 times
        // scale. Costs at or above maxCost saturate to length 1.
        return scale * (from.Center - node.Center).Sized(CgMath.Saturate(from.TotalCost / maxCost));
      }, setUnreachedToZero);
    }

    protected void ChartTrails(NavGrid nav)
    {
      if (nav.FloodedRegion == null)
        return;

      Profiler.Push("ChartTrails");

      var region = _trails.Region.Intersection(nav.FloodedRegion.Value);
      var navRegion = nav.RegionIndicesClamped(region);
      var trailRegion = _trails.RegionIndicesClamped(region);

      var navStride = nav.Stride;
      var trailStride = _trails.Stride;

      for (int j = 0; j <= navRegion.Down; ++j) {
        for (int i = 0; i <= navRegion.Right; ++i) {
          var node = nav.RawData[navRegion.Start + j * navStride + i];
          var prev = node.Previous;

          // The vector's length equals the distance between the node centres, and unreached cells
          // are always written as zero.
          Vector2D trail = prev == null ? Vector2D.Zero : prev.Center - node.Center;
          _trails.RawData[trailRegion.Start + j * trailStride + i] = trail;
        }
      }

      Profiler.Pop();
    }

    protected override void Clear()
    {
      _trails = null;
    }

    public static Sampler LinStepped(float edge0, float edge1)
    {
      // The edges are captured in the closure, so each call returns a new sampler bound to those
      // values.
      return (VectorGrid trails, Vector2D pos) => trails.SampleLinStepped(pos, edge0, edge1);
    }

    public static Sampler SmoothStepped(float edge0, float edge1)
    {
      return (VectorGrid trails, Vector2D pos) => trails.SampleSmoothStepped(pos, edge0, edge1);
    }

    public static Sampler Normalized = (VectorGrid trails, Vector2D pos)  => trails.SampleNormalized(pos);
    public static Sampler Identity   = (VectorGrid trails, Vector2D pos)  => trails.SampleSmooth(pos);
    public static Sampler Raw        = (VectorGrid trails, Vector2D pos)  => trails.Sample(pos);
    /// <summary>
    /// This samples without smoothing and then normalizes, unlike Normalized, which uses the grid's
    /// own normalized sampling.
    /// </summary>
    public static Sampler RawNormalized = (VectorGrid trails, Vector2D pos) => trails.Sample(pos).SafeNormalized();

    Behaviour UpdateBehaviour;
    int _requestCount;
    bool _hasTrails;
    protected VectorGrid _trails;
    float? _costThreshold;
    float? _dynCostScale;
  }
}
