/*
 * Runs a crowd simulation: it owns a scene of bodies and barricades, a set of grunts, external
 * influences, named trackers and a navigation grid derived from a height grid, and advances them
 * all through a staged pipeline built once in the constructor. Each pipeline step takes the
 * navgrid mutex, applies queued grunt additions and removals, rebuilds the static grid if a
 * terrain setting marked it dirty, updates trackers, runs influences and grunt state logic, lets
 * external handlers actuate, applies forces, integrates, refreshes dynamic path costs,
 * late-updates grunts and releases the mutex. With async dynamic navgrid enabled, a background
 * thread waits on an event, takes the same mutex, seeds dynamic costs from body snapshots stacked
 * by the pipeline and runs the trackers queued for it. Grunt changes are only queued by the public
 * methods and applied in Cleanup, so the sets being iterated are not changed mid-loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Vectrics;
using Vectrics.Utils;

namespace Horde.Game
{
  /// <summary>
  /// Middle-ware object between model/game/director-logic and further simulation. Handles the
  /// simulation of the game world and its inhabitants.
  /// </summary>
  public class World : IWorld
  {
    /// <summary>
    /// Timer names for the profiler; Update watches each of them for the duration of a step and the
    /// stages bracket their work with StartUse/StopUse so time is attributed per category.
    /// </summary>
    private const string WORLD_VS_FRAME = "World vs Frame";
    private const string EXTERNAL_VS_WORLD = "External vs World";
    private const string TRACKER_VS_WORLD = "Tracker vs World";
    private const string INFLUENCE_VS_WORLD = "Influences vs World";
    private const string PHYSICS_VS_WORLD = "Physics vs World";
    private const string NAVGRID_VS_WORLD = "NavGrid vs World";
    private const string GRUNTS_VS_WORLD = "Grunts vs World";
    private const string CONTACTS_VS_WORLD = "Contacts vs World";

    private const float KNOCKDOWN_DURATION0 = 3f;
    private const float KNOCKDOWN_DURATION1 = 4f;
    private const float DAZED_DURATION0 = 4f;
    private const float DAZED_DURATION1 = 5f;

    /// <summary>
    /// Holds the center and radii a body had when PrepareNavGridAsync read it, so the worker thread
    /// seeds dynamic costs from these fields instead of from the live Body.
    /// </summary>
    private struct DynSeed : ISoftCircle
    {
      float _innerRadius;
      float _outerRadius;
      Vector2D _position;

      public DynSeed(Body b)
      {
        _position = b.Center;
        _innerRadius = b.InnerRadius;
        _outerRadius = b.OuterRadius;
      }

      #region ISoftCircle Members
      public float InnerRadius { get { return _innerRadius; } }
      public float OuterRadius { get { return _outerRadius; } }

      /// <summary>
      /// Square box around the outer circle: with outer radius 1 and margin 0.5, r is 1.5, size is
      /// 3 by 3 and the corner is Position minus (1.5, 1.5).
      /// </summary>
      public Rectangle2D CalculateAABB (float margin = 0) 
      {
        float r = OuterRadius + margin;
        Vector2D size = new Vector2D(2* r, 2* r);
        return new Rectangle2D(Position - 0.5f*size, size);
      }

      /// <summary>
      /// Compares squared distance with the squared sum of radii to avoid a square root; outer
      /// radius 1 and radius 2 give dr 3, so it overlaps only if distance squared is below 9, and
      /// circles that just touch do not count.
      /// </summary>
      public bool Overlaps(Vector2D position, float radius) 
      {
        float dr = OuterRadius + radius;
        return (Position.DistanceSquared(position) < dr*dr);
      }

      public Vector2D Position { get { return _position; } }
      #endregion

    }

    /// <summary>
    /// Several fields are read only once: AsyncDynamicNavGrid when the worker is started,
    /// FixedTimeSteps and DynamicNavGrid when the pipeline is built; the rest are read by the
    /// stages on every step, so changing them takes effect immediately.
    /// </summary>
    public class SimulationSettings
    {
      public enum Collision
      {
        None, Constraint, Simple, Continous
      }
      public SimulationSettings ()
      {
      }
      /// <summary>
      /// Reciprocal view of TimeStep; setting Hz to 30 stores a TimeStep of about 0.0333.
      /// </summary>
      public float Hz
      {
        get { return 1 / TimeStep; }
        set { TimeStep = 1 / value; }
      }
      public bool FixedTimeSteps;
      public float TimeStep = 0.016666668f; // Same as "1/60"
      public float TimeScale = 1;
      /// <summary>
      /// Chooses the integrator in stage 7; None falls to the final branch, which integrates
      /// without collisions.
      /// </summary>
      public Collision Collisions = Collision.Continous;
      public bool ContactForces = true;
      public bool ApplyDrag = true;
      public bool DynamicNavGrid = true;
      public bool AsyncDynamicNavGrid = true;
      public bool AsyncTrackers = true;
      /// <summary>
      /// Flood distance for dynamic costs; both this and DynCostBaseWeight are clamped to zero or
      /// more before conversion to costs.
      /// </summary>
      public float DynCostRange = 2.2f;
      public float DynCostBaseWeight = 2.5f;
      public float BarricadeChartNarrowness = 0.5f;
      public float PeripheralAreaPenalty = 0.5f;
      public bool EnableTreeDiagnostics;
      public bool ProfileLockTiming;
    }
    
    /// <summary>
    /// Source of the random durations for falling, knockdown and daze states.
    /// </summary>
    private readonly RandomGenerator _rnd = new RandomGenerator();

    /// <summary>
    /// Pending grunt changes, applied by Cleanup; removals are processed before additions.
    /// </summary>
    private HashSet<Grunt> _gruntsToRemove = new HashSet<Grunt>();
    private HashSet<Grunt> _gruntsToAdd = new HashSet<Grunt>();
    private HashSet<Grunt> _grunts = new HashSet<Grunt>();

    private List<Influence.External.ExternalInfluence> _influences = new List<Influence.External.ExternalInfluence>();
    /// <summary>
    /// Scratch list for finished tracker names, filled during iteration and emptied after, since a
    /// Dictionary cannot be modified while it is enumerated.
    /// </summary>
    private List<string> _trackersToRemove = new List<string>();
    private Dictionary<string, Tracking.Tracker> _trackers = new Dictionary<string, Tracking.Tracker>();
    /// <summary>
    /// Per-type counters used to build names for trackers added without a name.
    /// </summary>
    private Dictionary<string, int> _anonymousTrackerCount = new Dictionary<string, int>();

    /// <summary>
    /// Starts true so the first ValidateNavGrid builds the grid.
    /// </summary>
    private bool _navGridDirty = true;
    private List<Vector2D> _navSeeds = new List<Vector2D>();
    /// <summary>
    /// Gradient limits passed to SimpleTransitionRules when heights are transcribed into walkable
    /// transitions.
    /// </summary>
    private float _walkDownGradientThreshold = -0.5f;
    private float _walkUpGradientThreshold = 0.5f;
    private NavGrid _navGrid = null;
    private ScalarGrid _heightGrid = null;
    private Scene _scene = null;

    private SimulationSettings _settings = new SimulationSettings ();
    private Simulation.SimulationPipeline _simPipe = new Simulation.SimulationPipeline();

    // Threading sync objects
    private Thread _dynNavGridWorker;
    /// <summary>
    /// Held by the pipeline from stage 0 to stage 10 and by the worker for each whole pass, so
    /// those two spans exclude each other.
    /// </summary>
    private Mutex _navGridLock = new Mutex ();
    /// <summary>
    /// Auto-reset event: each Set releases the worker for one pass, from PrepareNavGridAsync or
    /// from Destroy.
    /// </summary>
    private AutoResetEvent _navGridPrepared = new AutoResetEvent (false);
    /// <summary>
    /// Filled on the pipeline thread in stage 8 while the mutex is held; seeds accumulate until the
    /// worker's next pass clears them.
    /// </summary>
    private Stack<DynSeed> _seeds = new Stack<DynSeed>();
    /// <summary>
    /// Filled in stage 3 and consumed and cleared by the worker after its dynamic cost pass.
    /// </summary>
    private List<Tracking.Tracker> _asyncTrackers = new List<Tracking.Tracker>();
    /// <summary>
    /// Region flooded by the last dynamic cost pass, so the next reset only touches it; null resets
    /// the whole grid.
    /// </summary>
    private Rectangle2D? _dynamiCostRegion = null;
    /// <summary>
    /// Loop condition of the worker; Destroy clears it.
    /// </summary>
    private bool _keepThreadAlive = true;
    
    /// <summary>
    /// The worker is started before the stages exist; it only runs once stage 8 signals, so the
    /// order is harmless. Profiler.Filter is set to the constructing thread.
    /// </summary>
    public World(SimulationSettings settings)
    {
      _settings = settings;
      Profiler.Filter = Thread.CurrentThread;
      _scene = new ProxyTreeScene ()
      {
        EnableDiagnostics = _settings.EnableTreeDiagnostics,
      };
      StartWorkerThreads ();
      BuildSimulationPipeline ();
    }

#region Actuation
    /// <summary>
    /// Handlers are called once per pipeline step in stage 5 with that step's time delta, while the
    /// navgrid mutex is held.
    /// </summary>
    public delegate void ActuationRequestHandler (float timeStep);

    public event ActuationRequestHandler ActuationRequested;

    /// <summary>
    /// The null check covers the case of no subscribers. Grunts created by handlers via CreateGrunt
    /// enter the world in the Cleanup that follows in stage 5.
    /// </summary>
    private void RequestActuation (float timeStep)
    {
      // TASKS IN GAME/*/ACTUATION

      Profiler.Push ("External Actuation");
      Profiler.StartUse (EXTERNAL_VS_WORLD);
      if (ActuationRequested != null)
        ActuationRequested (timeStep);
      Profiler.StopUse (EXTERNAL_VS_WORLD);
      Profiler.Pop ();
    }
#endregion
#region Grunts
    /// <summary>
    /// The live set only; grunts from CreateGrunt appear here after the next Cleanup.
    /// </summary>
    public IEnumerable<Grunt> Grunts { get { return _grunts; } }
#endregion
#region Influences
    public IEnumerable<Influence.External.ExternalInfluence> Influences
    { get { return _influences; } }

    /// <summary>
    /// Added immediately; it is first updated in the next UpdateWorld and dropped there once
    /// IsDone.
    /// </summary>
    public void AddInfluence (Influence.External.ExternalInfluence infl)
    {
      _influences.Add (infl);
    }
#endregion
#region Trackers
    public IEnumerable<KeyValuePair<string, Tracking.Tracker>> Trackers { get { return _trackers; } }

    /// <summary>
    /// TryGetValue leaves the tracker null for an unknown name, so callers get null rather than an
    /// exception.
    /// </summary>
    public Tracking.Tracker GetTracker(string name)
    {
      Tracking.Tracker tracker = null;
      _trackers.TryGetValue (name, out tracker);
      return tracker;
    }

    /// <summary>
    /// Indexer assignment replaces any tracker already stored under the same name.
    /// </summary>
    public void AddTracker (string name, Tracking.Tracker tracker)
    {
      _trackers[name] = tracker;
    }

    /// <summary>
    /// Names are the type name plus a running count: two trackers of a type called FooTracker
    /// become FooTracker#1 and FooTracker#2. Counters never go down, so names are not reused after
    /// removal.
    /// </summary>
    public void AddTracker (Tracking.Tracker tracker)
    {
      var typeName = tracker.GetType().Name;

      int instanceCount = 0;
      if (_anonymousTrackerCount.ContainsKey (typeName)) 
      {
        instanceCount = _anonymousTrackerCount [typeName];
      }
      _anonymousTrackerCount [typeName] = instanceCount = instanceCount + 1;
      string name = typeName + "#" + instanceCount;
      AddTracker (name, tracker);
    }

#endregion

#region Navigation System
    /// <summary>
    /// The setter copies the sequence into a new list and marks the grid dirty; the seeds split the
    /// grid into reachability islands in ValidateNavGrid.
    /// </summary>
    public IEnumerable<Vector2D> NavSeeds
    {
      get { return _navSeeds; }
      set 
      { 
        _navSeeds = new List<Vector2D> (value);
        _navGridDirty = true;
      }
    }
    
    public float WalkDownGradientThreshold
    {
      get { return _walkDownGradientThreshold; }
      set
      {
        _walkDownGradientThreshold = value;
        _navGridDirty = true;
      }
    }

    public float WalkUpGradientThreshold
    {
      get { return _walkUpGradientThreshold; }
      set
      {
        _walkUpGradientThreshold = value;
        _navGridDirty = true;
      }
    }

    /// <summary>
    /// Rebuilds lazily when dirty; returns null while no height grid is set.
    /// </summary>
    public NavGrid NavGrid
    {
      get 
      {
        ValidateNavGrid ();
        return _navGrid; 
      }
    }

    /// <summary>
    /// The setter resamples the given grid into a new ScalarGrid over the same region, so later
    /// edits to the passed grid do not reach the world, then marks the navgrid dirty.
    /// </summary>
    public Vectrics.ScalarGrid HeightGrid
    {
      get { return _heightGrid; }
      set 
      { 
        _heightGrid = new ScalarGrid (value.Region, 1f);
        GridOps.ResampleSmart (value, _heightGrid);
        _navGridDirty = true; 
      }
    }

    public Scene Scene
    {
      get { return _scene; }
    }
#endregion

    #region Settings

    public SimulationSettings Settings { get { return _settings; } }

    /// <summary>
    /// Gets or sets the sim pipe.
    /// </summary>
    /// <value>The sim pipe.</value>
    public Simulation.SimulationPipeline SimPipeline 
    { 
      get { return _simPipe; }
      set { _simPipe = value; }
    }

    #endregion

    #region Synchronization
    /// <summary>
    /// The worker exists only if AsyncDynamicNavGrid was set at construction; otherwise
    /// _dynNavGridWorker stays null.
    /// </summary>
    private void StartWorkerThreads ()
    {
      if (_settings.AsyncDynamicNavGrid) 
      {
        _dynNavGridWorker = new Thread (ThreadedNavGridUpdate) 
        {
          Name = "HORDE.DynamicNavGrid"
        };
        _dynNavGridWorker.Start ();
        _keepThreadAlive = true;
      }
    }
#endregion

#region World State Machine
    /// <summary>
    /// Blocks until the mutex is free. A Mutex is owned by the thread that acquired it, so
    /// UnlockNavgrid must run on that same thread; stage 0 and stage 10 therefore have to run on
    /// one thread.
    /// </summary>
    public void LockNavgrid ()
    {
      if (_settings.ProfileLockTiming) {
        Profiler.Push ("Acquiring NavGridLock");
        _navGridLock.WaitOne ();
        Profiler.Pop ();
      } else {
        _navGridLock.WaitOne ();
      }
    }

    public void UnlockNavgrid() 
    {
      _navGridLock.ReleaseMutex ();
    }

    /// <summary>
    /// Clearing the flag before Set matters: the worker wakes, runs one more locked pass, then sees
    /// the flag and leaves its loop. The thread is not joined here.
    /// </summary>
    public void Destroy ()
    {
      // Release thread
      _keepThreadAlive = false;
      _navGridPrepared.Set ();
      _dynNavGridWorker = null;
    }

    /// <summary>
    /// Resets the profiler, copies the fixed step flag and replaces all stages; the stages are
    /// appended in their numbered order and each receives the scene and the step delta.
    /// </summary>
    private void BuildSimulationPipeline ()
    {
      Profiler.ResetAll ();
      _simPipe.FixedTimeStep = _settings.FixedTimeSteps;
      SimPipeline.Stages.Clear ();
      // Stage 0: Sync
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        // Paired with the unlock in stage 10; every stage in between runs with the mutex held.
        LockNavgrid ();
      });

      // Stage 1: Begin logic pipe
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        // The "SimPipeline" scope opened here is closed by the second Pop in stage 9, so stages
        // added between them must keep pushes and pops balanced.
        Profiler.Push ("SimPipeline");
        Profiler.Push ("Prepare");
        Simulation.SimOps.Prepare (tgt, dt);
        Profiler.Pop ();

        // Apply transactions
        Profiler.Push ("Cleanup");
        // Applies queued grunt changes before the grid and trackers are touched in this step.
        Cleanup ();
        Profiler.Pop ();
      });

      // Stage 2: Update navgrid
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        Profiler.Push ("ValidateNavGrid");
        Profiler.StartUse (NAVGRID_VS_WORLD);
        // Rebuilds the static grid if a setter marked it dirty; the mutex keeps the worker from
        // running a pass during the rebuild.
        ValidateNavGrid ();
        Profiler.StopUse (NAVGRID_VS_WORLD);
        Profiler.Pop ();
      });
      
      // Stage 3: Update tracker so they don't lag behind.
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        // The async path requires all three flags; DynamicNavGrid being part of it guarantees
        // stage 8 exists to signal the worker that runs these trackers.
        if(_settings.DynamicNavGrid && _settings.AsyncDynamicNavGrid && _settings.AsyncTrackers)
        {
          Profiler.Push ("UpdateTracker [Async]");
          PrepareTrackerAsync ();
          Profiler.Pop ();
        }
        else
        {
          Profiler.Push ("UpdateTracker");
          UpdateTracker ();
          Profiler.Pop ();
        }
      });

      // Stage 4: update world
      SimPipeline.Stages.Add ((tgt, dt) =>
      {
        Profiler.Push ("UpdateWorld");
        UpdateWorld (dt);
        Profiler.Pop ();
      });
      
      // Stage 5: Allow external source to apply actuation & Apply state queues
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        Profiler.Push("RequestActuation");
        // Cleanup right after actuation brings grunts added or removed by handlers into the scene
        // before the physics stages.
        RequestActuation (dt);
        Cleanup ();
        Profiler.Pop ();
      });

      // Stage 6a: Apply drag
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        if (_settings.ApplyDrag) {
          Profiler.StartUse (PHYSICS_VS_WORLD);
          Profiler.Push ("ApplyDrag");
          Simulation.SimOps.ApplyDrag (tgt, dt);
          Profiler.Pop ();
          Profiler.StopUse (PHYSICS_VS_WORLD);
        }
      });

      // Stage 6b: Apply contact forces
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        if (_settings.ContactForces) {
          Profiler.StartUse (PHYSICS_VS_WORLD);
          Profiler.Push ("ContactForces");
          Simulation.SimOps.ApplyContactForces (tgt, dt);
          Profiler.Pop ();
          Profiler.StopUse (PHYSICS_VS_WORLD);
        }
      });

      // Stage 7: Verlet integration and update scene
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        Profiler.StartUse (PHYSICS_VS_WORLD);
        // Anything other than Continous, Constraint or Simple, which is None, uses the
        // collision-free integrator.
        if (_settings.Collisions == SimulationSettings.Collision.Continous) {
          Profiler.Push ("Integrate [Continious]");
          Simulation.SimOps.IntegrateContinious (tgt, dt);
          Profiler.Pop ();
        } else if (_settings.Collisions == SimulationSettings.Collision.Constraint) {
          Profiler.Push ("Integrate [Constraint]");
          Simulation.SimOps.IntegrateConstraint (tgt, dt);
          Profiler.Pop ();
        } else if (_settings.Collisions == SimulationSettings.Collision.Simple) {
          Profiler.Push ("Integrate [Simple]");
          Simulation.SimOps.IntegrateSimple (tgt, dt);
          Profiler.Pop ();
        } else {
          Profiler.Push ("Integrate [DISABLED]");
          Simulation.SimOps.IntegrateNoCollision (tgt, dt);
          Profiler.Pop ();
        }
        Profiler.StopUse (PHYSICS_VS_WORLD);
      });

      // Stage 8: update dynamic navgrid
      if (_settings.DynamicNavGrid) {
        SimPipeline.Stages.Add ((tgt, dt) => 
        {
          Profiler.StartUse (NAVGRID_VS_WORLD);
          if (_settings.AsyncDynamicNavGrid) {
            Profiler.Push ("Dynamic NavGrid [Async]");
            // Only queues seeds and signals; the worker cannot take the mutex until stage 10
            // releases it, so its pass runs after this step ends.
            PrepareNavGridAsync ();
            Profiler.Pop ();
          } else {
            Profiler.Push ("Dynamic NavGrid");
            DynamicNavGrid ();
            Profiler.Pop ();
          }
          Profiler.StopUse (NAVGRID_VS_WORLD);
        }); 
      }
      
      // Stage 9: Apply states
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        Profiler.Push ("LateUpdateWorld");
        LateUpdateWorld (dt);
        Profiler.Pop ();
        // Closes the "SimPipeline" scope opened in stage 1.
        Profiler.Pop ();
      });

      // Stage 10: Sync
      SimPipeline.Stages.Add ((tgt, dt) => 
      {
        UnlockNavgrid ();
      });
    }

    // Setup background thread to run dynamic navgrid logic
    public void PrepareNavGridAsync ()
    {
      // TASK: REBUILD TRACKER QUEUE
      foreach(var kvp in _trackers.Values) kvp.Invalidate ();
      // Tracker invalidation above happens here on the pipeline thread, before the worker changes
      // any costs; each body is then captured as a DynSeed.
      foreach (var body in _scene.Bodies) _seeds.Push (new DynSeed (body));
      // One Set releases one worker pass, even if several Sets happen before the worker waits
      // again.
      _navGridPrepared.Set ();
    }

    /// <summary>
    /// Finished trackers are removed on the pipeline thread; the rest are queued for the worker,
    /// which calls Update on them after its dynamic cost pass.
    /// </summary>
    public void PrepareTrackerAsync ()
    {
      _trackersToRemove.AddRange (_trackers
        .Where (entry => entry.Value.IsDone)
        .Select (entry => entry.Key));

      foreach (var name in _trackersToRemove) _trackers.Remove (name);
      _trackersToRemove.Clear ();
      _asyncTrackers.AddRange (_trackers.Values);
    }

    // The async job worker function
    private void ThreadedNavGridUpdate()
    {
      while (_keepThreadAlive)
      {
        // Waits for a signal, then for the mutex, which the pipeline holds until stage 10.
        _navGridPrepared.WaitOne ();
        LockNavgrid ();
        {
          try 
          {
            // TASK: DYNAMIC COST
            // Reset existing dynamic costs
            if (_dynamiCostRegion.HasValue)
              GridOps.ResetDynamicCosts (_navGrid, _dynamiCostRegion.Value);
            else
              GridOps.ResetDynamicCosts (_navGrid);
           
            // Seed new dynamic costs
            foreach (var seed in _seeds)
              _navGrid.Seed (seed, 
                node => Math.Max (0, seed.Position.Distance (node.Center) - seed.InnerRadius));
            // Spreads the seeded distances up to DynCostRange; the flooded region is kept so the
            // next pass only resets that area.
            _navGrid.Flood (_settings.DynCostRange);
            _dynamiCostRegion = _navGrid.FloodedRegion;
            // Convert to flood to dyn cost
            if (_dynamiCostRegion.HasValue)
            {
              // MAke sure these are positive
              var range = Math.Max (_settings.DynCostRange, 0);
              var baseWeight = Math.Max (_settings.DynCostBaseWeight, 0);
              GridOps.ConvertFloodRegionToDynCost(_navGrid, 
                _dynamiCostRegion.Value, range, baseWeight);
            }
            // Clears flood state so later floods, such as those in ValidateNavGrid, start clean.
            _navGrid.Reset ();
            _seeds.Clear ();

            // TASK: TRACKER
            foreach (var tracker in _asyncTrackers)
              tracker.Update (this, 0);
            _asyncTrackers.Clear ();

          } catch (Exception) {
            // Any exception drops the queued seeds and trackers for this pass; with no grid yet
            // the pass fails here because _navGrid is dereferenced. The finally block still runs
            // despite continue.
            _seeds.Clear ();
            _asyncTrackers.Clear ();
            continue;
          } 
          finally 
          {
            // Released on the worker thread that acquired it, as Mutex ownership requires.
            UnlockNavgrid ();          
          }
        }
      }
    }

    /// <summary>
    /// Synchronous version of the worker's cost pass, seeding from live bodies. Each node's seed
    /// cost is distance to the body center minus inner radius, floored at 0: inner radius 0.5 gives
    /// 1.5 for a node 2 away and 0 for a node 0.3 away.
    /// </summary>
    public void DynamicNavGrid ()
    {
      Profiler.Push ("DynamicNavGrid");
      // No grid means no height grid; the early Pop keeps the profiler scope balanced.
      if (_navGrid == null)
      {
        Profiler.Pop ();
        return;
      }
      // Reset existing dynamic costs
      Profiler.Push ("ResetDynCost");
      if (_dynamiCostRegion.HasValue)
        GridOps.ResetDynamicCosts (_navGrid, _dynamiCostRegion.Value);
      else
        GridOps.ResetDynamicCosts (_navGrid);
      Profiler.Pop ();

      Profiler.Push ("Seed");
      foreach (var body in _scene.Bodies)
        _navGrid.Seed (body, node =>
          Math.Max (0, body.Center.Distance (node.Center) - body.InnerRadius));
      Profiler.Pop ();
      _navGrid.Flood (_settings.DynCostRange);
      _dynamiCostRegion = _navGrid.FloodedRegion;
      Profiler.Push ("CalculateDynCost");
      if (_dynamiCostRegion.HasValue)
      {
        // MAke sure these are positive
        var range = Math.Max (_settings.DynCostRange, 0);
        var baseWeight = Math.Max (_settings.DynCostBaseWeight, 0);
        GridOps.ConvertFloodRegionToDynCost(_navGrid, 
          _dynamiCostRegion.Value, range, baseWeight);
      }
      Profiler.Pop ();
      Profiler.Push ("ResetNavgrid");
      _navGrid.Reset ();
      Profiler.Pop ();

      Profiler.StartUse (TRACKER_VS_WORLD);
      // Trackers are invalidated after costs change, so they recompute against the new costs.
      foreach(var kvp in _trackers.Values) kvp.Invalidate ();
      Profiler.StopUse (TRACKER_VS_WORLD);
      Profiler.Pop ();

    }

    /// <summary>
    /// A tracker done before or after its Update is queued for removal; removals happen after the
    /// loop. Update receives a delta of 0.
    /// </summary>
    public void UpdateTracker ()
    {
      Profiler.StartUse (TRACKER_VS_WORLD);
      foreach(var entry in _trackers)
      {
        var tracker = entry.Value;
        if (tracker.IsDone)
        {
          _trackersToRemove.Add (entry.Key);
          continue;
        }

        Profiler.Push (entry.Key);
        tracker.Update (this, 0);
        Profiler.Pop ();

        if (tracker.IsDone)
        {
          _trackersToRemove.Add (entry.Key);
          continue;
        }
      }

      foreach (var name in _trackersToRemove) _trackers.Remove (name);
      _trackersToRemove.Clear ();
      Profiler.StopUse (TRACKER_VS_WORLD);
    }
    #endregion
    #region Navigation Grid Logic
    /// <summary>
    /// Returns true only when the grid was already valid; it returns false after a rebuild or when
    /// no height grid exists, and callers here ignore the result.
    /// </summary>
    private bool ValidateNavGrid ()
    {
      if(!_navGridDirty)
        return true;

      // The dirty flag stays set, so every call retries until a height grid is assigned.
      if (_heightGrid == null)
      {
        _navGrid = null;
        return false;
      }

      // The existing grid is reused and cleared when its region still matches; otherwise a new one
      // is made with the height grid's spacing.
      if (_navGrid == null || _navGrid.Region != _heightGrid.Region)
        _navGrid = new NavGrid (_heightGrid.Region, _heightGrid.Spacing);
      else
        _navGrid.Clear ();

      Profiler.Push ("TranscribeHeight");
      GridOps.Transcribe (_heightGrid, 
        _navGrid,
        GridOps.SimpleTransitionRules (_walkUpGradientThreshold, _walkDownGradientThreshold));
      Profiler.Pop ();

      // Cut the rules based on the "Impassable" static flag for barricades
      Profiler.Push ("CutTransitions");
      // Only barricades carrying the Impassable flag cut transitions.
      GridOps.CutTransitionsFromBarricades (_navGrid, 
        _settings.BarricadeChartNarrowness,
        _scene.Barricades.Where (b => b.HasFlags (StaticHordeFlags.Impassable)));
      Profiler.Pop ();

      // Apply cost
      Profiler.Push ("PenalizeCutTransitions");
      GridOps.AddLocalCutTransitionsCostPenalty (_navGrid, 
        _settings.PeripheralAreaPenalty);
      Profiler.Pop ();

      // This hack is used to separate the navgrids into isolated islands
      Profiler.Push ("ApplyNavSeeds");
      // Each seed gets its own bit: three seeds get 1, 2 and 4. A forward flood flags nodes
      // reachable from the seed, a reverse flood flags nodes that reach it, and Reset between
      // floods clears flood state.
      if (_navSeeds.Count > 0)
      {
        _navGrid.Wipe (0);
        short b = 1;
        foreach(var seed in _navSeeds)
        {
          _navGrid.Seed (seed);
          _navGrid.Flood (NavGrid.LinkRequirement.Normal);
          GridOps.FlagFloodedNodesReachable (_navGrid, b);
          _navGrid.Reset ();

          _navGrid.Seed (seed);
          _navGrid.Flood (NavGrid.LinkRequirement.Reverse);
          GridOps.FlagFloodedNodesReachedBy(_navGrid, b);
          _navGrid.Reset ();
          b <<= 1; // b = b*2, should never go above 1 << 15 if there are so many
        }
      }
      else
      {
        _navGrid.Wipe (-1);
      }
      Profiler.Pop ();

      // Only cleared after a full rebuild.
      _navGridDirty = false;
      return false;
    }
    #endregion
    #region Updates
    /// <summary>
    /// TimeStep is copied into the pipeline on every call so settings changes apply at once; a 0.02
    /// s frame with TimeScale 0.5 advances the pipeline by 0.01 s.
    /// </summary>
    public void Update (float deltaTime)
    {
      Profiler.Watch (WORLD_VS_FRAME);
      Profiler.Watch (NAVGRID_VS_WORLD);
      Profiler.Watch (TRACKER_VS_WORLD);
      Profiler.Watch (GRUNTS_VS_WORLD);
      Profiler.Watch (PHYSICS_VS_WORLD);
      Profiler.Watch (INFLUENCE_VS_WORLD);
      Profiler.Watch (EXTERNAL_VS_WORLD);
      Profiler.Watch (CONTACTS_VS_WORLD);
      Profiler.StartUse (WORLD_VS_FRAME);

      Profiler.Push ("World.Pipeline.Advance");
      SimPipeline.TimeStep = _settings.TimeStep;
      SimPipeline.Advance (_scene, deltaTime * _settings.TimeScale);
      Profiler.Pop ();
      
      Profiler.StopUse (WORLD_VS_FRAME);
      Profiler.Unwatch (CONTACTS_VS_WORLD);
      Profiler.Unwatch (EXTERNAL_VS_WORLD);
      Profiler.Unwatch (GRUNTS_VS_WORLD);
      Profiler.Unwatch (PHYSICS_VS_WORLD);
      Profiler.Unwatch (INFLUENCE_VS_WORLD);
      Profiler.Unwatch (TRACKER_VS_WORLD);
      Profiler.Unwatch (NAVGRID_VS_WORLD);
    }

    /// <summary>
    /// Forcefully advance the world one step. (If already advanced using Update, chances are nothing
    /// will happen at all).
    /// </summary>
    public void AdvanceOnce ()
    {
      // Zeroing the leftover time and advancing by exactly one TimeStep forces one step regardless
      // of accumulated time.
      SimPipeline.TimeStep = _settings.TimeStep;
      SimPipeline.UnprocessedTime = 0;
      SimPipeline.Advance (_scene, _settings.TimeStep);
    }

    /// <summary>
    /// Influences are cleaned and updated, grunts get queued states from height and impulse, then
    /// every grunt updates; finished influences are dropped again at the end.
    /// </summary>
    private void UpdateWorld(float dt)
    {
      // thoughts:
      // influences controlled by world? cannot easily affect grunt behavior. hence only level 
      // actuating code?

      Profiler.Push ("Influences.Update");
      Profiler.StartUse (INFLUENCE_VS_WORLD);
      _influences.RemoveAll (influence => influence.IsDone);
      foreach(var influence in _influences)
        influence.Update (dt);
      Profiler.StopUse (INFLUENCE_VS_WORLD);
      Profiler.Pop ();

      Profiler.Push ("Grunts.QueueStates");
      Profiler.StartUse (GRUNTS_VS_WORLD);
      foreach(var grunt in _grunts)
      {
        // TargetZPosition is set whenever falling is allowed. A grunt falls when more than 1.2
        // above the sampled height: body at 3 over ground at 1.5 gives dZ 1.5, queuing a fall and
        // then a fallen state with a duration from NextFloat(3, 4).
        if (grunt.State.CanFallDown() &&  _heightGrid != null)
        {
          // Determine if it should fall or not
          float target = _heightGrid.Sample (grunt.Position, ScalarGrid.SamplingMethod.SmartLerp);
          float dZ = grunt.Body.ZPosition - target;
          grunt.TargetZPosition = target;

          if (dZ > 1.2f && !grunt.HasState<Behavior.FallingGruntState> ())
          {
            float fallenTime = _rnd.NextFloat (3, 4);
            grunt.QueueState (new Behavior.FallingGruntState (), true);
            grunt.QueueState (new Behavior.FallenGruntState (fallenTime), true);
          }
        }

        if (grunt.State.CanBePushed ())
        {
          var desc = grunt.Body.Description as BodyDesc;
          // The stumble threshold is tested first, so a strong impulse knocks down. With
          // StumbleImpulse 10 and DazedImpulse 5, a length of 7 dazes, unless the grunt is already
          // knocked down or dazed.
          var impSqr = grunt.ExternalImpulse.Length; 
          if (impSqr > desc.StumbleImpulse)
          {
            if (!grunt.HasState<Behavior.KnockedDownGruntState> ())
            {
              var downTime = _rnd.NextFloat (3,4);
              grunt.QueueState (new Behavior.KnockedDownGruntState (downTime), true);
            }
          }
          else if (impSqr > desc.DazedImpulse &&
                   !grunt.HasState<Behavior.KnockedDownGruntState> () && 
                   !grunt.HasState<Behavior.DazedGruntState> ())
          {
            var dazeTime = _rnd.NextFloat (4,5);
            grunt.QueueState (new Behavior.DazedGruntState (dazeTime), true);
          }
        }
      }
      Profiler.Pop ();

      // TASK: GRUNTS (state machine)
      Profiler.Push ("Grunts.Update");
      // Runs after every grunt has had its states queued in the loop above.
      foreach(var grunt in _grunts)
      { 
        grunt.Update (dt);
      }
      Profiler.Pop ();
      Profiler.StopUse (GRUNTS_VS_WORLD);

      Profiler.Push ("Influences.Apply");
      Profiler.StartUse (INFLUENCE_VS_WORLD);
      Profiler.StopUse (INFLUENCE_VS_WORLD);
      // Drops influences that finished during this step's updates.
      _influences.RemoveAll (influence => influence.IsDone);
      Profiler.Pop ();
    }

    /// <summary>
    /// Runs in stage 9, after integration and the dynamic navgrid stage.
    /// </summary>
    private void LateUpdateWorld(float dt)
    {
      Profiler.StartUse (GRUNTS_VS_WORLD);
      foreach(var grunt in _grunts) grunt.LateUpdate (dt);
      Profiler.StopUse (GRUNTS_VS_WORLD);
    }
#endregion

#region Operations
    /// <summary>
    /// The grid is rebuilt in stage 2 of the next step or on the next NavGrid read.
    /// </summary>
    public void AddBarricade(Barricade barricade)
    {
      _scene.Add (barricade);
      _navGridDirty = true;
    }

    public void RemoveBarricade (Barricade barricade)
    {
      _scene.Remove (barricade);
      _navGridDirty = true;
    }
#endregion

#region Grunt factory
    /// <summary>
    /// The grunt is only queued; it joins Grunts and the scene at the next Cleanup, in stage 1 or
    /// stage 5.
    /// </summary>
    public Grunt CreateGrunt(BodyDesc bodyDesc, Grunt.IState state, Vector2D pos,
      float zPos = 0, float rot = 0)
    {
      var tempBody = new Body (bodyDesc, pos, zPos, rot);
      var grunt = new Grunt (tempBody, this, state);
      _gruntsToAdd.Add (grunt);
      return grunt;
    }

    /// <summary>
    /// A live grunt is queued for removal; a pending one is simply dropped, so it never enters the
    /// scene. Unknown grunts are ignored.
    /// </summary>
    public void RemoveGrunt(Grunt grunt)
    {
      if(_grunts.Contains(grunt))
        _gruntsToRemove.Add (grunt);
      else if(_gruntsToAdd.Contains(grunt))
        _gruntsToAdd.Remove (grunt);
    }

    /// <summary>
    /// The body is re-added only if Remove reports it was in the scene.
    /// </summary>
    internal void ForceSceneUpdate(Grunt grunt)
    {
      // Something in the spatial tree is a bit slow, because it doesn't get updated when changing
      // certain settings, so remove and add, at least for now
      if (_scene.Remove (grunt.Body))
        _scene.Add (grunt.Body);
    }
#endregion

#region Message box
    /// <summary>
    /// Returns early when nothing is queued, skipping the contact update. Removed grunts leave the
    /// set and scene and are destroyed before additions are inserted, then contacts are recomputed
    /// for the changed scene.
    /// </summary>
    private void Cleanup ()
    {
      if (_gruntsToAdd.Count == 0 && _gruntsToRemove.Count == 0)
        return;

      foreach (var grunt in _gruntsToRemove) 
      {
        _grunts.Remove (grunt);
        _scene.Remove (grunt.Body);
        grunt.Destroy ();
      }
      _gruntsToRemove.Clear ();

      foreach (var grunt in _gruntsToAdd) 
      {
        _scene.Add (grunt.Body);
        _grunts.Add (grunt);
      }
      _gruntsToAdd.Clear ();


      // SPATIAL TREE INVALIDATED, SO UPDATE IT!
      Profiler.StartUse (CONTACTS_VS_WORLD);
      _scene.UpdateContacts ();
      Profiler.StopUse (CONTACTS_VS_WORLD);
    }


#endregion
  }
}
