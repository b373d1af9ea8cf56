/*
 * Handles the contact between two circular bodies. Validity uses only horizontal overlap of the
 * outer radii, so OverlapZ plays no part in InContact. Penalty forces act between the outer and
 * inner radius sums and are applied to each body with opposite sign. Collide applies a normal
 * restitution impulse and a tangential friction impulse at the inner-radius contact points.
 * ResolveIntersection splits the push-out by mass, and CCD solves for the time at which the inner
 * radii touch.
 */
using System;
using System.Linq;
using Vectrics;
using Vectrics.Data;

namespace Horde
{
    /// <summary>
    /// Represets a contact-constraint between
    /// two bodies.
    /// </summary>
    public class BodyBodyContact : Contact
    {
		private Body _other;
        private BodyBodyContact( Body a, Body b ) : base(a)
        {
            _other = b;
		}

        /// <summary>
        /// The single contact object is added to both bodies' lists, so either body can find it and
        /// Remove clears both.
        /// </summary>
        internal static BodyBodyContact Create( Body first, Body second )
        {
            var contact = new BodyBodyContact( first, second );
            first.Contacts.Add( contact );
            second.Contacts.Add( contact );
            return contact;
        }

        public static bool OverlapXY( Body a, Body b )
        {
            float minDist = a.OuterRadius + b.OuterRadius;
            return a.Center.DistanceSquared( b.Center ) < minDist * minDist;
        }

        public static bool OverlapZ( Body a, Body b )
        {
            // The vertical spans [ZPosition, ZPosition + ZHeight] must overlap strictly. Example:
            // spans 0–2 and 2–3 do not overlap.
            return a.ZPosition + a.ZHeight > b.ZPosition && b.ZPosition + b.ZHeight > a.ZPosition;
        }

        /// <summary>
        /// Contacts are created and kept on XY overlap alone; height is not checked.
        /// </summary>
        public static bool InContact( Body a, Body b ) { return OverlapXY( a, b ); }

        public Body OtherBody { get { return _other; } }
        public override Collidable Other { get { return _other; } }

        protected override bool IsValid()
        {
            return InContact( _body, _other );
        }

		public override bool IsIntersecting()
		{
            if( _body.InnerRadius <= 0 || _other.InnerRadius <= 0 )
                return false;

            Vector2D delta = _other.Center - _body.Center;
            float MinDist = _body.InnerRadius + _other.InnerRadius;
            return delta.LengthSquared < MinDist * MinDist;
		}

		public override void ResolveIntersection()
		{
            float bodyMass = _body.Mass;
            float otherMass = _other.Mass;
            
            Vector2D dirMov = _body.Center - _other.Center;
                
            float MinDist = _body.InnerRadius + _other.InnerRadius;
            float offset = MinDist - dirMov.Length;

            // Each body moves by the share of the overlap proportional to the other's mass, so the
            // lighter body moves more. Example: masses 100 and 300 with overlap 0.4 move the first
            // body 0.3001 and the second 0.1001, in opposite directions.
            _body.ApplyExternalDisplacement( dirMov.Sized( otherMass / (bodyMass + otherMass) * offset + 0.0001f ) );
            _other.ApplyExternalDisplacement( -dirMov.Sized( bodyMass / (bodyMass + otherMass) * offset + 0.0001f ) );
		}

        public override void ApplyPenaltyForces()
        {
            // This is the reduced mass of the pair. Example: masses 100 and 100 give 50.
            float mass = 1 / ( 1 / _body.Mass + 1 / _other.Mass );
            float depth = CgMath.Saturate( NormalizedDepth );
            if( depth <= 0.4f )
                return;
            
           

            var penetration = Penetration;

            Vector2D direction = -penetration.Direction;
            Vector2D sample = penetration.Sample( 0.5f );
            Vector2D bodyVel = _body.GetVelocityAt( sample );
            Vector2D otherVel = _other.GetVelocityAt( sample );

            // Each body's force uses only its own repulsion and pull curves. The other body gets
            // the mirrored direction below, and pull drives the relative velocity at the sample
            // point toward zero.
            Vector2D repulsion = direction * _body.GetRepulsion( depth ) * mass;
            Vector2D pull = (otherVel - bodyVel) * _body.GetPull( depth ) * mass;
            
            if( !_body.IgnoreExternal )
                _body.ApplyExternalForce( sample, pull + repulsion );

            repulsion = -direction * _other.GetRepulsion( depth ) * mass;
            pull = (bodyVel - otherVel) * _other.GetPull( depth ) * mass;

            if( !_other.IgnoreExternal )
                _other.ApplyExternalForce( sample, pull + repulsion );
        }

        public override void Collide()
        {
            #region Calculate point velocities.
            // The contact points lie on each body's inner radius along the center line. Their
            // velocities include rotation via the angular velocity times the perpendicular lever
            // arm.
            Vector2D ap = _body.Center;
            Vector2D bp = _other.Center;

            Vector2D dir = ap - bp;
            Vector2D bContact = ap - dir.Sized( _body.InnerRadius );
            Vector2D bVel = _body.Velocity + _body.AngularVelocity * ( bContact - ap ).OrthogonalizedClockwise();

            Vector2D cContact = bp + dir.Sized( _other.InnerRadius );
            Vector2D cVel = _other.Velocity + _other.AngularVelocity * ( cContact - bp ).OrthogonalizedClockwise();

            Vector2D relVel = bVel - cVel;
            #endregion


            Vector2D nDir = dir; //normal direction
            Vector2D tDir = dir.OrthogonalizedClockwise(); //tangent direction

            float restitution = _body.Restitution * _other.Restitution;
            float reducedMass = 1 / ( 1 / _body.Mass + 1 / _other.Mass );
            // Dividing by nDir·nDir makes n·nDir correct even though dir is not normalized. n is
            // the restitution impulse along the normal, scaled by the reduced mass.
            float n = -( 1 + restitution ) * relVel.Dot( dir ) / nDir.Dot( nDir ) * reducedMass;
                
            float friction = _body.Friction * _other.Friction;
            // The tangential impulse opposes the tangential relative velocity, scaled by the
            // product of both frictions.
            float t = -friction * ( relVel.Dot( tDir ) / tDir.Dot( tDir ) ) * reducedMass;
                
            if( !_body.IgnoreExternal )
                _body.ApplyExternalLinearImpulse( bContact, n * nDir + t * tDir );

            if( !_other.IgnoreExternal )
                _other.ApplyExternalLinearImpulse( cContact, n * -nDir + t * -tDir );
        }

        public override bool CCD()
        {
            float minDist = _body.InnerRadius + _other.InnerRadius;
            float minDistSq = minDist * minDist;

            // Both bodies are advanced to the later of their elapsed times, so the relative
            // position is taken at a common moment.
            float maxDeltaTime = Math.Max( _body.DeltaTime, _other.DeltaTime );

            if( maxDeltaTime == 0 && IsIntersecting() )
            {
                // Penetration supressed by timestep weirdness.
                ResolveIntersection();
                CollisionTime = 0.0001f;
                return true;
            }

            Vector2D relVel = _body.Velocity - _other.Velocity;
            if( relVel.IsAlmostZero )
                return false;

            Vector2D relPos1 = _body.Center + _body.Velocity * (maxDeltaTime - _body.DeltaTime);
            Vector2D relPos2 = _other.Center + _other.Velocity * (maxDeltaTime - _other.DeltaTime);

            Vector2D partialRelPos = relPos1 - relPos2;

            // The code solves |p + v·t|² = minDist² for its earlier root, t = −h − √(h² − c/|v|²),
            // with c clamped at zero for pairs already overlapping. Example: p = (3,0), v =
            // (−1,0), minDist 1 gives c = 8, h = −3, t = 3 − 1 = 2. A negative discriminant yields
            // NaN, the comparisons below then fail, and false is returned.
            float c = Math.Max(0, partialRelPos.LengthSquared - minDistSq);
            float h = partialRelPos.Dot( relVel ) / relVel.LengthSquared;

            float t = -h - (float)Math.Sqrt( (double)( h * h - c / relVel.LengthSquared ) );

            float minTime = Math.Min( _body.PendingTime, _other.PendingTime );
            
            if( t < minTime && t > 0.0001f )
            {
                // The collision time is measured from the step start: the common elapsed time plus
                // t.
                CollisionTime = maxDeltaTime + t;
                return true;
            }
            return false;
        }

        public override LineSegment2D Penetration
        {
            get
            {
                Vector2D delta = ( _other.Center - _body.Center ).Normalized();
                Vector2D start = _body.Center + delta * _body.OuterRadius;
                Vector2D end = _other.Center - delta * _other.OuterRadius;
                return new LineSegment2D( end, start );
            }
        }

        public override float NormalizedDepth
        {
            get
            {
                Vector2D delta = _other.Center - _body.Center;
                float dist = _body.OuterRadius + _other.OuterRadius;
                float minDist = _body.InnerRadius + _other.InnerRadius;
                return ( dist - delta.Length ) / ( dist - minDist );
            }
        }

        public override float Depth
        {
            get
            {
                Vector2D delta = _other.Center - _body.Center;
                // This is the overlap of the outer radii, positive when they overlap.
                return _body.OuterRadius + _other.OuterRadius - delta.Length;
            }
        }        

        public override Vector2D ToOther( Body body )
        {
            // The vector points from the given body toward the other participant, whichever side
            // of the contact the given body is.
            return ( _body != body ? _body.Center - _other.Center : _other.Center - _body.Center );
        }

        public float Velocity
        {
            get
            {
                // dir points from the other body to this one, so the value is negative while the
                // bodies approach each other and positive while they separate.
                Vector2D relVel = _body.Velocity - _other.Velocity;
                Vector2D dir = _body.Center - _other.Center;
                dir.Normalize();
                return dir.Dot( relVel );
            }
        }
    }
}
