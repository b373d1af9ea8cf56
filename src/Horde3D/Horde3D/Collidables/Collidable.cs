/*
 * Base class for scene objects such as bodies and barricades. It holds a description whose flags
 * seed the object's own Flags, the list of contacts the object takes part in, and its proxy id in
 * a spatial tree. It also derives repulsion and pull strengths from the description's curves.
 * Derived types supply geometry tests, bounding boxes and time stepping.
 */
using System;
using System.Collections.Generic;
using Vectrics;
using Vectrics.Data;

namespace Horde
{
    public abstract class Collidable
    {
        CollidableDesc _desc;
        public CollidableDesc Description { get { return _desc; } }
        /// <summary>
        /// When keepFlags is false, every bit the old description set is cleared before the new
        /// description's bits are OR-ed in. Example: old description 0b0110, current 0b0111, new
        /// 0b1000 gives 0b1001.
        /// </summary>
        public virtual void ChangeDescription( CollidableDesc newDescription, bool keepFlags )
        {
            if( !keepFlags )
                Flags &= ~_desc.Flags;

            _desc = newDescription;
            Flags |= _desc.Flags;
        }
        public int Flags;
        public object Tag;

		/// <summary>
		/// A value of -1 marks an object that is not in the tree; ProxyTreeScene sets and resets
		/// it.
		/// </summary>
		public int ProxyID = -1;

        private List<Contact> _contacts = new List<Contact>();
        public List<Contact> Contacts { get { return _contacts; } }
        /// <summary>
        /// The linear scan uses IsAbout, which matches the pair in either order.
        /// </summary>
        public bool HasContact( Collidable other )
        {
            foreach( var c in _contacts )
            {
                if( c.IsAbout( this, other ) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each strength is factor times depth to the exponent. With the defaults, depth 0.5 gives
        /// repulsion 50·0.125 = 6.25 and pull 10·0.25 = 2.5.
        /// </summary>
        public float GetRepulsion( float depth ) { return _desc.RepulsionFactor * (float)Math.Pow( depth, _desc.RepulsionExponent ); }
        public float GetPull( float depth ) { return _desc.PullFactor * (float)Math.Pow( depth, _desc.PullExponent ); }
        
        public float Restitution { get { return _desc.Restitution; } }
        public float Friction { get { return _desc.Friction; } }

        public Collidable( CollidableDesc desc )
        {
            _desc = desc;
            Flags = _desc.Flags;
        }

        public abstract float ZPosition { get;set; }
        public abstract float ZHeight { get; }

        public abstract Vector2D Snapped( Vector2D pos );
        public abstract bool Overlaps( Vector2D pos );
        public abstract bool Overlaps( Rectangle2D aabb );
        public abstract bool Overlaps( Vector2D position, float radius );
        public abstract bool Overlaps( LineSegment2D ray, float radius = 0 );

        internal abstract void SubStep( float targetTime );
        internal abstract void FinishTimeStep();
        internal abstract void StartTimeStep( float step );
        internal abstract void ClearForces();

        public abstract Rectangle2D CalculateAABB( float margin = 0 );
    }
}
