using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using Horde;
using Horde.Game;
using Horde.Game.Influence.External;
using Horde.Game.Tracking;
using Horde.Simulation;
using Vectrics;

namespace Assets.Scripts.Motion
{
    /// <summary>
    /// The crowd simulation of one enclosure: the actors' bodies and the fences (barricades) in a
    /// scene, the navigation grid over the enclosure's region, the trackers that find paths on it
    /// and the external influences. <see cref="Update"/> steps the simulation pipeline: the bodies
    /// start where the animation put them, are pushed by the influences and by each other, collide
    /// with the fences, and the push each actor received is handed back to its motion.
    /// </summary>
    public class Stage : IWorld
    {
        public const float NavGridSpacing = 0.5f;
        public const float TimeStep = 1f / 30f;
        public const float FenceBarricadeChartNarrowness = 0.5f;
        public const float PeripheralAreaPenalty = 0.5f;
        public const float BoundsHeight = 5f;

        // Pushes shorter than this are not handed to the motions.
        private const float MinPush = 0.001f;

        private static BarricadeDesc _fenceDesc;

        private readonly SimpleScene _scene = new SimpleScene();
        private readonly SimulationPipeline _pipeline = new SimulationPipeline();
        private readonly List<Actor> _actors = new List<Actor>();
        private readonly List<ExternalInfluence> _influences = new List<ExternalInfluence>();
        private readonly Dictionary<string, Tracker> _trackers = new Dictionary<string, Tracker>();
        private readonly Dictionary<string, int> _anonymousTrackerCount = new Dictionary<string, int>();
        private List<Vector2D> _navSeeds = new List<Vector2D>();
        private Rectangle2D _region;
        private NavGrid _navGrid;
        private bool _navGridDirty = true;

        public Stage(Rectangle2D region)
        {
            _region = region;
            Active = true;
            BuildPipeline();
        }

        /// <summary>
        /// The enclosure entity the stage belongs to (set when it is registered).
        /// </summary>
        public GameEntity Owner { get; set; }

        /// <summary>
        /// Only active stages are stepped.
        /// </summary>
        public bool Active { get; set; }

        public Rectangle2D Region { get { return _region; } }

        /// <summary>
        /// The space of the stage in the scene: its region on the ground, <see cref="BoundsHeight"/> high.
        /// </summary>
        public UnityEngine.Bounds Bounds
        {
            get
            {
                var center = _region.Center;
                return new UnityEngine.Bounds(
                    new UnityEngine.Vector3(center.X, 0.5f * BoundsHeight, center.Y),
                    new UnityEngine.Vector3(_region.Width, BoundsHeight, _region.Height));
            }
        }

        public Scene Scene { get { return _scene; } }

        public NavGrid NavGrid
        {
            get
            {
                ValidateNavGrid();
                return _navGrid;
            }
        }

        /// <summary>
        /// Positions from which the navigation grid is flooded to mark which nodes are reachable
        /// (each seed gets a bit of NavNode.ReachableSeeds / ReachedBySeeds). They are kept in the owner's
        /// own frame, so that they move and turn with the enclosure as its cells do.
        /// </summary>
        public IEnumerable<Vector2D> NavSeeds
        {
            get { return _navSeeds.Select(seed => Origin + Turned(seed, Rotation)).ToList(); }
            set
            {
                _navSeeds = (value ?? Enumerable.Empty<Vector2D>()).Select(seed => Turned(seed - Origin, -Rotation)).ToList();
                _navGridDirty = true;
            }
        }

        private float Rotation { get { return Owner == null ? 0f : Owner.Spatial.Rotation; } }

        // Where the owner's local cell (0, 0) has its corner in the park (SpatialModule: the local cells turned,
        // their top left on the owner's cell).
        private Vector2D Origin
        {
            get
            {
                if (Owner == null)
                    return new Vector2D(0f, 0f);
                var spatial = Owner.Spatial;
                if (spatial.Rotation == 0f)
                    return new Vector2D(spatial.Cell.X, spatial.Cell.Y);
                var topLeft = spatial.LocalCells.RotatedAround(0, 0, spatial.Rotation * Math.PI / 180.0).GetTopLeftCell();
                return new Vector2D(spatial.Cell.X - topLeft.X, spatial.Cell.Y - topLeft.Y);
            }
        }

        // The position turned about the origin as CellSet.RotateAround turns a cell's centre.
        private static Vector2D Turned(Vector2D position, float degrees)
        {
            double x, y;
            GalsaNia.Core.Game.CellSet.RotatePoint(position.X, position.Y, 0, 0, degrees * Math.PI / 180.0, out x, out y);
            return new Vector2D((float)x, (float)y);
        }

        /// <summary>
        /// The enclosure was moved, turned or extended (EnclosureStageModule.Reset): the grid covers its region
        /// now, and what its animals were walking to (in the old region) is given up.
        /// </summary>
        public void UpdateNavRegion(Rectangle2D region)
        {
            if (Owner != null)
            {
                foreach (var agent in Owner.GetModule<EnclosureContainerModule>().GetContainedModules<AgentModule>())
                    agent.CancelCurrentJob();
            }
            if (region == _region)
                return;
            _region = region;
            _navGrid = null;
            _navGridDirty = true;
        }

        #region Actors

        public IEnumerable<Actor> Actors { get { return _actors; } }

        public Actor CreateActor(AbstractMotionModule motion)
        {
            RemoveActor(motion);
            var actor = new Actor { Motion = motion, Body = motion.Body };
            _actors.Add(actor);
            _scene.Add(actor.Body);
            return actor;
        }

        public void RemoveActor(AbstractMotionModule motion)
        {
            foreach (var actor in _actors.Where(a => a.Motion == motion).ToList())
            {
                _actors.Remove(actor);
                _scene.Remove(actor.Body);
            }
        }

        #endregion

        #region Barricades

        private static BarricadeDesc FenceDesc
        {
            get
            {
                if (_fenceDesc == null)
                {
                    _fenceDesc = new BarricadeDesc("Fence");
                    _fenceDesc.PullFactor = 1f;
                    _fenceDesc.PullExponent = 1f;
                    _fenceDesc.RepulsionFactor = 2f;
                    _fenceDesc.InnerRadius = 0.2f;
                    _fenceDesc.OuterRadius = 0.4f;
                    _fenceDesc.Flags = (int)(StaticHordeFlags.Barricade | StaticHordeFlags.Impassable);
                }
                return _fenceDesc;
            }
        }

        /// <summary>
        /// A fence along the enclosure's border.
        /// </summary>
        public Barricade CreateFence(LineSegment2D line)
        {
            return CreateBarricade(line);
        }

        /// <summary>
        /// An impassable barricade along the line.
        /// </summary>
        public Barricade CreateBarricade(LineSegment2D line)
        {
            var barricade = new Barricade(FenceDesc, line);
            _scene.Add(barricade);
            _navGridDirty = true;
            return barricade;
        }

        /// <summary>
        /// Four barricades along the sides of the rectangle.
        /// </summary>
        public Barricade[] CreateBarricadesAround(Rectangle2D rect)
        {
            var topRight = new Vector2D(rect.Right, rect.Top);
            var bottomLeft = new Vector2D(rect.Left, rect.Bottom);
            return new[]
            {
                CreateBarricade(new LineSegment2D(rect.TopLeft, topRight)),
                CreateBarricade(new LineSegment2D(topRight, rect.BottomRight)),
                CreateBarricade(new LineSegment2D(rect.BottomRight, bottomLeft)),
                CreateBarricade(new LineSegment2D(bottomLeft, rect.TopLeft)),
            };
        }

        public void RemoveBarricade(Barricade barricade)
        {
            _scene.Remove(barricade);
            _navGridDirty = true;
        }

        public void RemoveBarricades(IEnumerable<Barricade> barricades)
        {
            if (barricades == null)
                return;
            foreach (var barricade in barricades.ToList())
                RemoveBarricade(barricade);
        }

        #endregion

        #region Influences

        public IEnumerable<ExternalInfluence> Influences { get { return _influences; } }

        public void AddInfluence(ExternalInfluence influence)
        {
            _influences.Add(influence);
        }

        #endregion

        #region Trackers

        public void AddTracker(string name, Tracker tracker)
        {
            _trackers[name] = tracker;
        }

        public void AddTracker(Tracker tracker)
        {
            var typeName = tracker.GetType().Name;
            int count;
            _anonymousTrackerCount.TryGetValue(typeName, out count);
            _anonymousTrackerCount[typeName] = ++count;
            AddTracker(typeName + "#" + count, tracker);
        }

        public Tracker GetTracker(string name)
        {
            Tracker tracker;
            _trackers.TryGetValue(name, out tracker);
            return tracker;
        }

        public void StopTracker(string name)
        {
            var tracker = GetTracker(name);
            if (tracker != null)
                tracker.Stop();
        }

        public IEnumerable<T> GetTrackersOfType<T>() where T : Tracker
        {
            return _trackers.Values.OfType<T>().ToList();
        }

        public T GetTrackerOfType<T>() where T : Tracker
        {
            return _trackers.Values.OfType<T>().FirstOrDefault();
        }

        private void UpdateTrackers(float dt)
        {
            foreach (var entry in _trackers.ToList())
            {
                if (!entry.Value.IsDone)
                    entry.Value.Update(this, dt);
                if (entry.Value.IsDone)
                    _trackers.Remove(entry.Key);
            }
        }

        #endregion

        #region Simulation

        private void BuildPipeline()
        {
            _pipeline.TimeStep = TimeStep;
            _pipeline.Stages.Add(SimOps.Prepare);
            _pipeline.Stages.Add(FollowAnimation);
            _pipeline.Stages.Add(ApplyInfluences);
            _pipeline.Stages.Add(SimOps.ApplyDrag);
            _pipeline.Stages.Add(SimOps.ApplyContactForces);
            _pipeline.Stages.Add(SimOps.IntegrateConstraint);
            _pipeline.Stages.Add(HandPushesToMotions);
        }

        /// <summary>
        /// Steps the crowd simulation by the frame's time and updates the trackers.
        /// </summary>
        public void Update(float dt)
        {
            if (!Active)
                return;
            ValidateNavGrid();
            _pipeline.Advance(_scene, dt);
            UpdateTrackers(dt);
        }

        // The bodies start each step where the animation put the actors.
        private void FollowAnimation(ISimulationTarget target, float dt)
        {
            foreach (var actor in _actors)
            {
                var motion = actor.Motion;
                if (motion.Animator == null)
                    continue;
                actor.Body.Reposition(motion.RootPosition, motion.RootDirection);
            }
        }

        private void ApplyInfluences(ISimulationTarget target, float dt)
        {
            _influences.RemoveAll(influence => influence.IsDone);
            foreach (var influence in _influences)
            {
                influence.Update(dt);
                var bounds = influence.Bounds;
                foreach (var actor in _actors)
                {
                    if (!actor.Body.Overlaps(bounds))
                        continue;
                    influence.Evaluate(actor.Motion);
                    influence.Apply(actor.Motion);
                }
            }
        }

        // What the simulation moved a body away from its animated root, the actor's motion follows.
        private void HandPushesToMotions(ISimulationTarget target, float dt)
        {
            foreach (var actor in _actors)
            {
                var motion = actor.Motion;
                if (motion.Animator == null)
                    continue;
                var push = actor.Body.Center - motion.RootPosition;
                if (push.Length > MinPush)
                    motion.FollowExternalPush(push);
                else
                    motion.ClearExtrinsic();
            }
        }

        #endregion

        #region Navigation

        private void ValidateNavGrid()
        {
            if (!_navGridDirty && _navGrid != null)
                return;

            if (_navGrid == null || _navGrid.Region != _region)
                _navGrid = new NavGrid(_region, NavGridSpacing);
            else
                _navGrid.Clear();

            var impassable = _scene.Barricades.Where(b => b.HasFlags(StaticHordeFlags.Impassable));
            GridOps.CutTransitionsFromBarricades(_navGrid, FenceBarricadeChartNarrowness, impassable);
            GridOps.AddLocalCutTransitionsCostPenalty(_navGrid, PeripheralAreaPenalty);

            if (_navSeeds.Count > 0)
            {
                _navGrid.Wipe(0);
                short bit = 1;
                foreach (var animal in NavSeeds)
                {
                    // the flood starts at the open node nearest the seed (an animal's cell): the barricades cut the
                    // links towards them, so a seed by the fence, or under an object placed since, was reached from
                    // a strip of nodes only, and the animals elsewhere found no target and stood still for good
                    var open = _navGrid.SampleNearest(animal, node => node.Links.All(link => link.Enabled));
                    var seed = open == null ? animal : open.Center;
                    _navGrid.Seed(seed);
                    _navGrid.Flood(NavGrid.LinkRequirement.Normal);
                    GridOps.FlagFloodedNodesReachable(_navGrid, bit);
                    _navGrid.Reset();

                    _navGrid.Seed(seed);
                    _navGrid.Flood(NavGrid.LinkRequirement.Reverse);
                    GridOps.FlagFloodedNodesReachedBy(_navGrid, bit);
                    _navGrid.Reset();
                    bit <<= 1;
                }
            }
            else
            {
                _navGrid.Wipe(-1);
            }

            foreach (var tracker in _trackers.Values)
                tracker.Invalidate();
            _navGridDirty = false;
        }

        #endregion
    }
}
