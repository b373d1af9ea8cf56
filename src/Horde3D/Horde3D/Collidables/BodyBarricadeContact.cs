/*
 * Handles the contact between a circular body and a barricade line, where both have an inner and
 * an outer radius. Create registers one contact object with both participants. The contact stays
 * valid while the body's center is closer to the line than the sum of the outer radii. Between the
 * outer and inner sums, ApplyPenaltyForces pushes and damps the body. Collide, ResolveIntersection
 * and CCD deal with the inner core. Only the body is ever displaced, pushed or given an impulse;
 * the barricade gets none.
 */
using System;
using System.Linq;
using Vectrics;
using Vectrics.Data;

namespace Horde
{
    public class BodyBarricadeContact : Contact
    {
        private Barricade _barricade;
        private BodyBarricadeContact( Body a, Barricade b ) : base(a)
        {
            _barricade = b;
		}

        /// <summary>
        /// Adding the contact to both Contacts lists lets HasContact find it from either side and
        /// lets Contact.Remove detach it from both.
        /// </summary>
        internal static BodyBarricadeContact Create( Body body, Barricade barricade )
        {
            var contact = new BodyBarricadeContact( body, barricade );
            body.Contacts.Add( contact );
            barricade.Contacts.Add( contact );
            return contact;
        }

        public static bool InContact( Body a, Barricade b )
        {
            // The test compares squared distances, so no square root is needed, and the strict
            // less-than means exactly touching outer radii is not a contact. Example: outer radii
            // 1.2 and 0.5 give MinDist 1.7; a center 1.5 from the line gives 2.25 < 2.89, so they
            // are in contact.
            float MinDist = a.OuterRadius + b.OuterRadius;
            Vector2D delta = b.Line.SnapDelta( a.Center );
            float distSq = delta.X * delta.X + delta.Y * delta.Y;
            return distSq < MinDist * MinDist;
        }

        public Barricade Barricade { get { return _barricade; } }
        public override Collidable Other { get { return _barricade; } }

        protected override bool IsValid()
        {
            return InContact(_body, _barricade);
        }

        public override bool IsIntersecting()
        {
            // A zero or negative inner radius on either side disables hard intersection, so such
            // pairs only ever receive penalty forces.
            if( _body.InnerRadius <= 0 || _barricade.InnerRadius <= 0 )
                return false;

            Vector2D delta = _barricade.Line.SnapDelta( _body.Center );
            float MinDist = _body.InnerRadius + _barricade.InnerRadius;
            return delta.LengthSquared < MinDist * MinDist;
        }

        public override void ResolveIntersection()
        {
            Vector2D delta = _barricade.Line.SnapDelta( _body.Center );
            float MinDist = _body.InnerRadius + _barricade.InnerRadius;
            // Math.Max clamps a negative gap to zero, so a body already clear moves only by the
            // epsilon. Example: inner sum 1.0 at distance 0.7 gives offset 0.3, and the body moves
            // 0.3001 against the delta.
            float offset = Math.Max( 0, MinDist - delta.Length );

            // The extra 0.0001 leaves the distance just above the inner sum, so the strict test in
            // IsIntersecting reports false afterwards.
            _body.ApplyExternalDisplacement( -(delta.Sized( offset + 0.0001f )) );
        }

        public override void ApplyPenaltyForces()
        {
            float mass = _body.Mass;
            var penetration = Penetration;

            Vector2D direction = -penetration.Direction;
            Vector2D sample = penetration.Sample( 0.5f );
            Vector2D vel = _body.GetVelocityAt( sample );

            // NormalizedDepth is 0 at the outer-radius sum and 1 at the inner sum, and Saturate
            // clamps it to that range. At 0.4 or less no force is applied, so forces act only in
            // the innermost 60% of the band.
            float depth = CgMath.Saturate( NormalizedDepth );
            if( depth <= 0.4f )
                return;

            // Repulsion multiplies both sides' curves and the body mass; pull opposes the body's
            // velocity at the sample point, damping its motion. Example: with default curves,
            // depth 0.5 gives 50·0.125 = 6.25 per side, so 39.0625 times mass.
            Vector2D repulsion = direction * _body.GetRepulsion( depth ) * _barricade.GetRepulsion( depth ) * mass;
            Vector2D pull = (-vel) * _body.GetPull( depth ) * _barricade.GetPull( depth ) * mass;

            if( !_body.IgnoreExternal )
                _body.ApplyExternalForce( sample, pull + repulsion );
            
        }

        public override void Collide()
        {
            var penetration = Penetration;

            Vector2D dir = -penetration.Direction;
            // Only a negative velocity component along dir triggers an impulse; otherwise the body
            // is left alone.
            float proj = dir.Dot(_body.Velocity);
            if( proj < 0 )
            {
                float restitution = _body.Restitution * _barricade.Restitution;
                Vector2D reflected = _body.Velocity.Reflected( dir, restitution );

                Vector2D applyPoint = penetration.Sample( 0.5f );
                // The impulse is the body mass times the velocity change needed to reach the
                // reflected velocity, which is damped by the product of both restitutions.
                Vector2D impulse = ( reflected - Body.Velocity ) * Body.Mass;
                Body.ApplyExternalLinearImpulse( applyPoint, impulse );
            }
		}

        public override bool CCD()
        {
            if( _barricade.InnerRadius <= 0 )
                return false;

            // When no sub-step time has elapsed and the cores already overlap, the body is pushed
            // out at once and a collision time just above zero is reported.
            if( _body.DeltaTime == 0 && IsIntersecting() )
            {
                // Penetration supressed by timestep weirdness.
                ResolveIntersection();
                CollisionTime = 0.0001f;
                return true;
            }

            Vector2D bodyVel = _body.Velocity;
            if( bodyVel.IsAlmostZero )
                return false;

            Vector2D other = ToOther( _body );

            float minDist = _body.InnerRadius + _barricade.InnerRadius;
            
            float collapseSpeed;
            // collapseSpeed is the magnitude of the velocity projected on the body-to-line offset,
            // and colTime is the remaining gap divided by it. Example: offset length 2, minDist 1,
            // speed 4 gives colTime 0.25.
            Vector2D p = bodyVel.ProjectedOn( other );
            collapseSpeed = p.Length;         

            float depth = other.Length - minDist;
            float colTime = depth / collapseSpeed;

            if( colTime < _body.PendingTime && colTime > 0.0001f )
            {
                // CollisionTime is measured from the start of the step: the body's elapsed
                // DeltaTime plus the time until contact.
                CollisionTime = _body.DeltaTime + Math.Max( colTime, 0.0001f );
                return true;
            }            

            return false;
        }

        public override LineSegment2D Penetration
        {
            get
            {
                // The segment spans from the barricade's outer boundary to the body's outer
                // boundary, along the direction from the body center to its snapped point on the
                // line. SafeNormalized is used for the case where the center lies on the line.
                Vector2D edgePoint = _barricade.Line.Snapped( _body.Center );
                Vector2D delta = ( edgePoint - _body.Center ).SafeNormalized();
                Vector2D start = _body.Center + delta * _body.OuterRadius;
                Vector2D end = edgePoint - delta * _barricade.OuterRadius;
                return new LineSegment2D( end, start );
            }
        }

        public override float NormalizedDepth
        {
            get
            {
                Vector2D delta = _barricade.Line.Snapped( _body.Center ) - _body.Center;
                float dist = _body.OuterRadius + _barricade.OuterRadius;
                float minDist = _body.InnerRadius + _barricade.InnerRadius;
                // Example: outer sum 2, inner sum 1 and a distance of 1.5 give (2 − 1.5) / (2 − 1)
                // = 0.5.
                return ( dist - delta.Length ) / (dist - minDist);
            }
        }

        public override float Depth
        {
            // Barricade contacts always report a depth of 0; only NormalizedDepth carries
            // penetration here.
            get { return 0; }
        }

        public override Vector2D ToOther( Body body )
        {
            return _barricade.Line.SnapDelta( body.Center );
        }
    }
}
