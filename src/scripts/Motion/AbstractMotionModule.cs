/*
 * Base for entity modules that link an animated prefab to a physics Body placed on the stage of
 * the enclosure entity. Setting EnclosureEntity, or initialising the renderer, creates an Actor on
 * that stage, and Reposition then moves the body and the Animator to a free cell. Leaving the
 * enclosure or entering placement removes the actor again. The Body is built lazily from the
 * Animator root's position and facing, and is discarded whenever the actor is created or removed
 * so that the next access rebuilds it. Subclasses supply config loading, movement, aiming and
 * placement handling.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Enclosures;
using System;
using System.Linq;
using UnityEngine;
using Vectrics;
using Horde.Game;
using Horde;
using GalsaNia.Core.Game.Entities.Modules;

namespace Assets.Scripts.Motion
{
    public abstract class AbstractMotionModule : IGameEntityModule, IRenderListenerModule, IEnclosureObjectModule, IGameEntityStateListener, ISpatialStateListener, IMovingObject
    {

        #region overrideable constants

        /// <summary>
        /// Of these values, this class reads only InnerRadius, OuterRadius and Mass, when it builds
        /// the body descriptions in OnRendererInit or DebugFunctionResetBodyDescs.
        /// </summary>
        public float AheadDistance = 3f;
        public float External2Walk = 10f;
        public float StopDistance = 0.5f;
        public float InnerRadius = 1f;
        public float OuterRadius = 1.5f;
        public float Mass = 1000f;

        #endregion overrideable constants



        #region animator
        public Animator Animator { get; private set; }
        #endregion animator

        #region body

        /// <summary>
        /// With the defaults, passive is inner 1, outer 1.2 and mass 1000, while active is inner 1,
        /// outer 1.5 and mass 3000.
        /// </summary>
        private BodyDesc _passive;
        private BodyDesc _active;
        private Body _body;
        public Body Body
        {
            // Built on first access from the passive description and the Animator's current pose,
            // so it needs OnRendererInit to have set both first.
            get { return _body ?? (_body = new Body(_passive, RootPosition, 0, RootDirection.PolarAngleRadian)); }
        }
        public BodyDesc Description { get { return Progressive ? _active : _passive; } }

        /// <summary>
        /// True while the body uses the active description. Setting it changes the description only
        /// when it differs from the current one.
        /// </summary>
        public bool Progressive
        {
            get { return Body.Description == _active; }
            set
            {
                var desc = value ? _active : _passive;
                if (Body.Description != desc)
                {
                    Body.ChangeDescription(desc, true);
                }
            }
        }

        #endregion body

        #region root
        public Vectrics.Vector2D RootPosition { get { return Animator.transform.position.V2(); } }
        /// <summary>
        /// Animator forward vector projected onto the XZ plane and normalised.
        /// </summary>
        public Vectrics.Vector2D RootDirection { get { return (Animator.transform.rotation * Vector3.forward).V2().SafeNormalized(); } }

        public Vectrics.Vector2D DeltaPosition { get { return Animator.deltaPosition.V2(); } }
        /// <summary>
        /// Yaw change in radians. eulerAngles.y lies in 0..360, so a small turn of -1 degree reads
        /// as 359 degrees, about 6.27 radians.
        /// </summary>
        public float DeltaRotation { get { return Animator.deltaRotation.eulerAngles.y.Radian(); } }

        public GameEntity Owner { get; set; }
        #endregion root

        #region enclosure and actor
        private GameEntity _enclosureEntity;
        public GameEntity EnclosureEntity
        {
            get { return _enclosureEntity; }
            set
            {
                // Assigning the same enclosure again does nothing, so the actor is not recreated.
                if (_enclosureEntity == value)
                    return;

                if (_enclosureEntity != null)
                {
                    RemoveActor();
                }

                _enclosureEntity = value;

                // An actor is created only after renderer init has set the Animator; before that,
                // OnRendererInit creates it instead.
                if (_enclosureEntity != null && Animator != null && _actor == null)
                {
                    CreateActor();
                    Reposition();
                }
            }
        }

        private IStageManager _stageManager;
        private Actor _actor;

        public Vectrics.Vector2D Position { get { return Body.Position; } }
        public Vectrics.Vector2D Direction { get { return Body.Direction; } }

        private void CreateActor()
        {
            // Dropping the body forces a rebuild from the current Animator pose on the next
            // access.
            _body = null;
            var stage = _stageManager.GetStageByEntity(_enclosureEntity);
            _actor = stage.CreateActor(this);

            OnAddedToStage();
        }

        protected virtual void OnAddedToStage()
        { }

        protected void RemoveActor()
        {
            // For a disposed enclosure the stage call is skipped, but the local actor and body are
            // still cleared and the hook still fires.
            if (_enclosureEntity != null && !_enclosureEntity.Disposed)
            {
                var stage = _stageManager.GetStageByEntity(_enclosureEntity);
                stage.RemoveActor(this);
            }

            _actor = null;
            _body = null;

            OnRemovedFromStage();
        }

        protected virtual void OnRemovedFromStage()
        { }
        #endregion enclosure and actor

        #region positioning

        /// <summary>
        /// Makes the first Reposition treat the stored position as blocked, so a random free cell
        /// is chosen.
        /// </summary>
        private bool _firstPositioning = true;

        public void Reposition()
        {
            var stage = _stageManager.GetStageByEntity(_enclosureEntity);

            Vector2D position;
            // With an Animator the current world position is used. Without one, the nav grid node
            // nearest the owner's cell that has at least one enabled link is used.
            if (Animator != null)
                position = Animator.transform.position.V2();
            else
                position = stage.NavGrid.SampleNearest(Owner.Spatial.Cell.ToWorldPos().V2(), e => e.Links.Any(l => l.Enabled)).Center;

            bool free = true;
            // Passed to Except so that the module's own body never counts as an obstacle.
            var single = Enumerable.Repeat<Body>(Body, 1);
            // The position counts as blocked on the first call, at the origin, when another body
            // lies within the inner radius, or when a barricade lies within the outer radius.
            // Otherwise it is blocked if any occupied cell holds an entity other than the owner
            // and the enclosure.
            if (_firstPositioning || position == Vector2D.Zero || stage.Scene.QueryBodies(position, Body.InnerRadius).Except(single).Any() || stage.Scene.QueryBarricades(position, Body.OuterRadius).Any())
            {
                free = false; // override positional data from persistence file
            } else {
                foreach (var showCell in Owner.Spatial.OccupiedCells)
                {
                    if (Owner.EntityManager.GetEntitiesAt(showCell).Any(e => e != Owner && e != _enclosureEntity))
                    {
                        free = false;
                        break;
                    }
                }
            }

            if (!free)
            {
                var allCells = EnclosureEntity.Spatial.OccupiedCells;
                var cellCount = allCells.Count;
                // Range with ints excludes the upper bound. The search starts at a random cell and
                // wraps around: with 5 cells and rand 3 it visits 3, 4, 0, 1, 2. With no cells the
                // loop never runs.
                var rand = UnityEngine.Random.Range(0, cellCount - 1);
                for (var i = 0; i < cellCount; i++)
                {
                    var showCell = allCells.ElementAt((i + rand) % cellCount);

                    if (Owner.EntityManager.GetEntitiesAt(showCell).Any(e => e != Owner && e != _enclosureEntity))
                        continue;

                    position = stage.NavGrid.SampleNearest(showCell.ToWorldPos().V2(), e => e.Links.Any(l => l.Enabled)).Center;

                    // This check uses the inner radius for barricades. If no cell passes, the
                    // position and transform stay unchanged.
                    if (!stage.Scene.QueryBodies(position, Body.InnerRadius).Except(single).Any() &&
                        !stage.Scene.QueryBarricades(position, Body.InnerRadius).Any())
                    {
                        Owner.Spatial.MoveTo(position.V3().FromWorldToCell());
                        // Fixed facing on the XZ plane, toward +x and -z, used for both the body
                        // and the Animator.
                        var direction = new Vector2D(1, -1);

                        Body.Reposition(position, direction);
                        Animator.transform.position = position.V3();
                        Animator.transform.LookAt((position + direction).V3());
                        break;
                    }
                }
            }

            // Cleared even when no free cell was found.
            _firstPositioning = false;
        }


        #endregion positioning

        #region rendering

        public void OnRendererInit()
        {
            // Expects Owner.Renderer to be a MeshRenderModule; with any other renderer the cast
            // yields null.
            var prefab = (Owner.Renderer as MeshRenderModule).PrefabInstance;
            LoadMotionConfig(prefab);

            // Built before the actor is recreated, so the new Body picks up the current radius and
            // mass values.
            _passive = new BodyDesc("default", InnerRadius, 1.2f * InnerRadius, Mass);
            _active = new BodyDesc("default", InnerRadius, OuterRadius, 3f * Mass);

            Animator = prefab.GetComponentInChildren<Animator>();
            // Removing and then recreating binds the actor to the freshly assigned Animator.
            if (EnclosureEntity != null)
            {
                RemoveActor();
                CreateActor();
            }

            var rectXZ = Owner.Spatial.OccupiedCells.Bounds;
            // With no actor, the prefab is centered on the footprint: a 2 by 4 footprint adds (1,
            // 0, 2) to the cell position, and the yaw is random between 0 and 180. With an actor,
            // the pose is taken from its body and its motion module's Animator.
            Vector3 position = _actor == null ? 
                                    Owner.Spatial.Cell.ToWorldPos() + new Vector3(rectXZ.Width / 2, 0, rectXZ.Height / 2) :
                                    _actor.Body.Position.V3();
            Quaternion rotation = _actor == null ?
                                    Quaternion.Euler(0, UnityEngine.Random.Range(0f, 180f), 0) :
                                    _actor.Motion.Animator.transform.rotation;

            Animator.transform.position = position;
            Animator.transform.rotation = rotation;

            if (EnclosureEntity != null)
            {
                Reposition();
            }
        }

        public void OnRendererDeInit()
        {
        }

        /// <summary>
        /// Rebuilds both descriptions from the current fields and applies the matching one. It uses
        /// _body directly, so a body must already exist.
        /// </summary>
        public void DebugFunctionResetBodyDescs()
        {
            _passive = new BodyDesc("default", InnerRadius, 1.2f * InnerRadius, Mass);
            _active = new BodyDesc("default", InnerRadius, OuterRadius, 3f * Mass);
            _body.ChangeDescription(Progressive ? _active : _passive, true);
        }
        
        #endregion rendering
        protected abstract void LoadMotionConfig(GameObject go);

        public AbstractMotionModule(IStageManager stageManager)
        {
            _stageManager = stageManager;
        }


        public void OnDestroy()
        {
        }

        #region moving

        public void ApplyExternalForce(Vector2D posWorld, Vector2D force)
        {
            Body.ApplyExternalForce(posWorld, force);
        }

        /// <summary>
        /// Returns the translation in root-local axes: x is its component along the left vector, y
        /// its component along the facing.
        /// </summary>
        protected Vector2D WorldToLocal(Vector2D translation)
        {
            var direction = RootDirection;
            var left = direction.OrthogonalizedCounterClockwise();

            return new Vector2D(translation.Dot(left), translation.Dot(direction));
        }

        public abstract void FollowExternalPush(Vector2D translation);

        public abstract void ClearIntrinsic();
        public abstract void ClearExtrinsic();

        public abstract void Override(Vector2D move, float direction, float velocity, int force);

        #endregion moving

        #region aiming

        public abstract void Aim(Vector2D aim2D);
        #endregion aiming

        #region entity listeners

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
        {
            // Entering placement clears the first-positioning flag, takes the actor off the stage,
            // and centers the Animator on the footprint facing 180 degrees.
            if (newState == GameEntityState.Placement)
            {
                _firstPositioning = false;
                if (_actor != null)
                {
                    RemoveActor();
                }
                if (Animator != null)
                {
                    var rectXZ = Owner.Spatial.OccupiedCells.Bounds;
                    // The footprint rect's X and Y map to world x and z: X 4 with Width 2 gives a
                    // center x of 5.
                    Animator.transform.position = new Vector3(rectXZ.X + rectXZ.Width / 2, 0, rectXZ.Y + rectXZ.Height / 2);
                    Animator.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                PlacementStarted();
            }

            // Leaving placement puts the actor back on the enclosure's stage if it is inside one.
            if (oldState == GameEntityState.Placement && _actor == null && _enclosureEntity != null)
            {
                CreateActor();
            }
        }
        



        protected abstract void PlacementStarted();

        #endregion entity listeners

        #region spatial listeners
        
        public void OnSpatialMoved(GalsaNia.Core.Game.Cell old, GalsaNia.Core.Game.Cell @new, System.Collections.Generic.IEnumerable<GalsaNia.Core.Game.Cell> oldOccupiedCells)
        {
            // Only moves during placement reposition the prefab; at other times the body drives
            // the position.
            if (Owner.CurrentState != GameEntityState.Placement)
                return;

            var delta = old.ToWorldPos() - @new.ToWorldPos();
            if (delta != Vector3.zero)
            {
                var go = ((Owner.Renderer as MeshRenderModule).PrefabInstance);
                if (go != null)
                {
                    var rectXZ = Owner.Spatial.OccupiedCells.Bounds;
                    // Moves the prefab instance root, not the Animator, to the center of the new
                    // footprint.
                    go.gameObject.transform.position = new Vector3(rectXZ.X + rectXZ.Width / 2, 0, rectXZ.Y + rectXZ.Height / 2);
                    go.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
        }

        public void OnSpatialRotated(System.Collections.Generic.IEnumerable<GalsaNia.Core.Game.Cell> oldOccupiedCells, float rotation)
        {
            // Rotating during placement only recenters the Animator on the new footprint; its
            // rotation is left unchanged.
            if (Owner.CurrentState == GameEntityState.Placement && Animator != null)
            {
                var rectXZ = Owner.Spatial.OccupiedCells.Bounds;
                Animator.transform.position = new Vector3(rectXZ.X + rectXZ.Width / 2, 0, rectXZ.Y + rectXZ.Height / 2);
            }
        }

        public void OnDeformed(System.Collections.Generic.IEnumerable<GalsaNia.Core.Game.Cell> oldOccupiedCells)
        { }
        #endregion spatial listeners
    }
}
