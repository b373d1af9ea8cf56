using System;
using Vectrics;

namespace Horde
{
    /// <summary>
    /// A moving rigid disc of the simulation. Forces and torques gathered during a step are
    /// integrated into the velocities when the step starts (<see cref="StartTimeStep"/>); the
    /// position then advances in sub steps up to the end of the step, so that contacts can stop the
    /// body at the time of a collision.
    /// </summary>
    public class Body : Collidable, ISoftCircle, IPositionDirectionProvider
    {
        private Vector2D _center;
        private float _rotation;
        private float _zPosition;
        private Vector2D _force;
        private float _torque;
        private float _step;
        private float _deltaTime;

        public Vector2D Velocity;
        public float AngularVelocity;

        /// <summary>
        /// The sum of the external impulses since it was last reset (by the owner).
        /// </summary>
        public Vector2D ExternalImpulseAccu;

        /// <summary>
        /// When set, contacts push the others but not this body.
        /// </summary>
        public bool IgnoreExternal;

        public Body(BodyDesc desc, Vector2D position, float zPosition = 0, float rotation = 0) : base(desc)
        {
            _center = position;
            _zPosition = zPosition;
            _rotation = rotation;
        }

        private BodyDesc Desc { get { return (BodyDesc)Description; } }

        public Vector2D Center { get { return _center; } }
        public Vector2D Position { get { return _center; } }
        public float RotationRadian { get { return _rotation; } }
        public Vector2D Direction { get { return Vector2D.FromPolarRadian(_rotation); } }

        public float Mass { get { return Desc.Mass; } }

        public float AngularMass
        {
            get
            {
                if (Desc.AngularMass > 0)
                    return Desc.AngularMass;
                float radius = 0.25f * (InnerRadius + OuterRadius);
                return Math.Max(radius * radius * Mass, 1e-3f);
            }
        }

        public float InnerRadius { get { return Desc.InnerRadius; } }
        public float OuterRadius { get { return Desc.OuterRadius; } }

        public override float ZPosition
        {
            get { return _zPosition; }
            set { _zPosition = value; }
        }

        public override float ZHeight { get { return Desc.Height; } }

        /// <summary>
        /// The time of the current step the body has already moved through.
        /// </summary>
        public float DeltaTime { get { return _deltaTime; } }

        /// <summary>
        /// The time of the current step the body still has to move through.
        /// </summary>
        public float PendingTime { get { return _step - _deltaTime; } }

        /// <summary>
        /// Puts the body elsewhere, at rest.
        /// </summary>
        public void Reposition(Vector2D position, Vector2D direction)
        {
            _center = position;
            if (!direction.IsAlmostZero)
                _rotation = direction.PolarAngleRadian;
            Velocity = Vector2D.Zero;
            AngularVelocity = 0;
        }

        public Vector2D GetVelocityAt(Vector2D point)
        {
            return Velocity + AngularVelocity * (point - _center).OrthogonalizedClockwise();
        }

        /// <summary>
        /// The deceleration of the motion drag at the current speed.
        /// </summary>
        public float GetLinearDrag(float step)
        {
            float speed = Velocity.Length;
            return Desc.ConstMotionDrag + Desc.LinearMotionDrag * speed + Desc.QuadMotionDrag * speed * speed;
        }

        /// <summary>
        /// The angular deceleration of the rotation drag at the current angular speed.
        /// </summary>
        public float GetAngularDrag(float step)
        {
            float speed = Math.Abs(AngularVelocity);
            return Desc.ConstRotationDrag + Desc.LinearRotationDrag * speed + Desc.QuadRotationDrag * speed * speed;
        }

        #region Actuation

        public void ApplyForce(Vector2D point, Vector2D force)
        {
            _force += force;
            _torque += (point - _center).Cross(force);
        }

        public void ApplyExternalForce(Vector2D point, Vector2D force)
        {
            ApplyForce(point, force);
        }

        public void ApplyTorque(float torque)
        {
            _torque += torque;
        }

        public void ApplyLinearImpulse(Vector2D point, Vector2D impulse)
        {
            Velocity += impulse / Mass;
            AngularVelocity += (point - _center).Cross(impulse) / AngularMass;
        }

        public void ApplyExternalLinearImpulse(Vector2D point, Vector2D impulse)
        {
            ApplyLinearImpulse(point, impulse);
            ExternalImpulseAccu += impulse;
        }

        public void ApplyAngularImpulse(float impulse)
        {
            AngularVelocity += impulse / AngularMass;
        }

        /// <summary>
        /// Moves the body without changing its velocity (to resolve an intersection).
        /// </summary>
        public void ApplyExternalDisplacement(Vector2D displacement)
        {
            _center += displacement;
        }

        #endregion

        #region Simulation

        internal override void ClearForces()
        {
            _force = Vector2D.Zero;
            _torque = 0;
        }

        internal override void StartTimeStep(float step)
        {
            _step = step;
            _deltaTime = 0;
            Velocity += _force * (step / Mass);
            AngularVelocity += _torque * (step / AngularMass);
        }

        internal override void SubStep(float targetTime)
        {
            float time = Math.Min(targetTime, _step);
            float dt = time - _deltaTime;
            if (dt <= 0)
                return;
            _center += Velocity * dt;
            _rotation = Angle.NormalizeRad(_rotation + AngularVelocity * dt);
            _deltaTime = time;
        }

        internal override void FinishTimeStep()
        {
            SubStep(_step);
        }

        #endregion

        #region Geometry

        public override Vector2D Snapped(Vector2D pos)
        {
            Vector2D delta = pos - _center;
            if (delta.LengthSquared <= OuterRadius * OuterRadius)
                return pos;
            return _center + delta.Sized(OuterRadius);
        }

        public override bool Overlaps(Vector2D pos)
        {
            return _center.DistanceSquared(pos) < OuterRadius * OuterRadius;
        }

        public override bool Overlaps(Rectangle2D aabb)
        {
            return aabb.DistanceSquared(_center) < OuterRadius * OuterRadius;
        }

        public override bool Overlaps(Vector2D position, float radius)
        {
            float distance = OuterRadius + radius;
            return _center.DistanceSquared(position) < distance * distance;
        }

        public override bool Overlaps(LineSegment2D ray, float radius = 0)
        {
            float distance = OuterRadius + radius;
            return ray.DistanceSquared(_center) < distance * distance;
        }

        public override Rectangle2D CalculateAABB(float margin = 0)
        {
            return Rectangle2D.FromCenterRadius(_center, OuterRadius + margin);
        }

        #endregion
    }
}
