using System.Collections.Generic;

namespace Horde
{
    /// <summary>
    /// Both parties' Contacts lists hold each contact. _body is always a Body, while Other may be a
    /// body or a barricade.
    /// </summary>
    public abstract class Contact
    {
		protected Body _body;
        protected Contact( Body a )
        {
            _body = a;
		}

        public Body Body { get { return _body; } }
        public abstract Collidable Other { get; }
        public abstract Vectrics.Vector2D ToOther( Body body );

        public bool IsAbout( object a, object b )
        {
            // Order-independent match on the two parties.
            return ( a == _body && b == Other ) || ( b == _body && a == Other );
        }

        public bool IsAbout( object a )
        {
            return _body == a || Other == a;
        }

        /// <summary>
        /// Returns true if valid, false if not
        /// and removes itself in case not.
        /// </summary>
        public bool Validate()
        {
            if( IsValid() )
                return true;
            else
            {
                Remove();
                return false;
            }
        }

        public void Remove()
        {
            // Detaches from both lists. A second call is harmless, because List.Remove returns
            // false when the item is absent.
            Other.Contacts.Remove( this );
			_body.Contacts.Remove( this );
        }

        protected abstract bool IsValid();
        public abstract bool IsIntersecting();
        public abstract void ResolveIntersection();
        public abstract void Collide();
        public abstract void ApplyPenaltyForces();
        
        public abstract Vectrics.LineSegment2D Penetration { get; }
        public abstract float Depth { get; }

        /// <summary>
        /// Returns normalized depth with in the interval [0,1]
        /// 0 means no depth
        /// 1 means fully in contact
        /// </summary>
        public abstract float NormalizedDepth { get; } //the normalized depth with in the interval [0, 1]

        public abstract bool CCD();
        /// <summary>
        /// Set by CCD as a time from the step start.
        /// </summary>
        public float CollisionTime = 1;

        public void StepToCollisionTime()
        {
            // Advances both parties to the same collision time.
            this.Body.SubStep( CollisionTime );
            this.Other.SubStep( CollisionTime );
        }

        public Collidable GetOther( Body body )
        {
            // Returns the party that is not the given body. If body is neither party, it returns
            // _body.
            return ( _body != body ? _body : Other );
        }
    }
}
