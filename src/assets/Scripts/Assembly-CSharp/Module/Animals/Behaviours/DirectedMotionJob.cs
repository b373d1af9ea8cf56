/*
 * Base class for animal behaviour jobs that steer a motion module toward a direction. Start turns
 * progressive motion on, and Stop turns it off and clears the intrinsic motion. Subclasses call
 * ComputeDirectedMotion each update to turn a world direction into a force and torque held in
 * shared fields. They then set _focusPosition and call ApplyMotion, which pushes those values into
 * the motion module. ApplyMotion also moves the owner's spatial cell when the body has crossed
 * into a new one.
 */
using System;
using Assets.Scripts.Motion;
using Horde;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Animals.Behaviours
{
    public abstract class DirectedMotionJob : IBehaviourJob
    {
        private const float TORGUE_MIN_ANGLE = 0.15707964f;
        private const float TORGUE_MAX_ANGLE = 1.5707964f;
        private const float TARGET_SPEED = 1f;
        protected AbstractMotionModule _animalMotion;
        /// <summary>
        /// Written by ComputeDirectedMotion and scaled by subclasses before ApplyMotion reads it.
        /// Its length is the forward drive, in the range 0 to 1.
        /// </summary>
        protected Vector2D _force;
        protected float _torque;
        /// <summary>
        /// Set by subclasses. ApplyMotion aims the animal at this point, and the value persists
        /// across updates until a subclass overwrites it.
        /// </summary>
        protected Vector2D _focusPosition;

        public bool DoneForced { get; set; }
        public bool JobStarted { get; set; }

        public DirectedMotionJob(AbstractMotionModule animalMotion)
        {
            this._animalMotion = animalMotion;
        }

        public abstract bool IsDone(GameEntity entity, IAgentController controller);

        public virtual void Start(GameEntity entity, IAgentController controller)
        {
            this._animalMotion.Progressive = true;
        }

        public abstract void Update(GameEntity entity, IAgentController controller, float dtime);

        public virtual void Stop(GameEntity entity, IAgentController controller)
        {
            this._animalMotion.Progressive = false;
            this._animalMotion.ClearIntrinsic();
        }

        protected void ComputeDirectedMotion(Vector2D targetDirection)
        {
            // A zero direction leaves _force and _torque at their previous values.
            if (targetDirection == Vector2D.Zero)
                return;

            Vector2D normalized = targetDirection.Normalized();
            float alignmentWeight = 0.5f;
            float baseWeight = 1f - alignmentWeight;
            // Maps the facing dot product from -1..1 onto 0..1: facing the target gives 1,
            // perpendicular gives 0.5, facing away gives 0.
            float alignmentFactor = CgMath.Saturate(baseWeight + alignmentWeight * this._animalMotion.RootDirection.Dot(normalized));
            float forwardSpeed = this._animalMotion.Body.Velocity.Dot(normalized);
            // At rest this is 0.1. At a forward speed of 0.81 it reaches 0.1 + 0.9 = 1, and it is
            // saturated at 1 beyond that.
            float speedFactor = (float) CgMath.Saturate(0.10000000149011612 + Math.Sqrt((double) Math.Abs(forwardSpeed) / 1.0));
            // The force points along the target direction, with a magnitude equal to alignment
            // times speed factor, clamped to 0..1.
            this._force = normalized.Sized(CgMath.Clamp(alignmentFactor * speedFactor, 0.0f, 1f));
            this._torque = Angle.ConeAngleRadian(this._animalMotion.RootDirection, normalized);
        }

        protected void ApplyMotion()
        {
            // The force is passed as pure local forward motion (0, length). The torque angle is
            // normalized and then clamped to -1..1.
            this._animalMotion.Override(new Vector2D(0.0f, this._force.Length), CgMath.SaturateSigned(Angle.NormalizeRad(this._torque)), this._force.Length, 0);
            this._animalMotion.Aim(this._focusPosition);
            // Keeps the entity's grid cell in step with the physics body so cell-based queries see
            // the animal where it really is.
            var cell = HordeBridge.V3(this._animalMotion.Body.Position).FromWorldToCell();
            if (cell != this._animalMotion.Owner.Spatial.Cell)
            {
                this._animalMotion.Owner.Spatial.MoveTo(cell);
            }
        }

        /// <summary>
        /// Projects a world vector onto the animal's axes: x is the component along the
        /// counter-clockwise side vector, y along the facing direction.
        /// </summary>
        private Vector2D WorldToLocal(Vector2D translation)
        {
            Vector2D forward = this._animalMotion.RootDirection;
            Vector2D side = forward.OrthogonalizedCounterClockwise();
            return new Vector2D(translation.Dot(side), translation.Dot(forward));
        }
    }
}
