/*
 * Keeps every body and barricade in a dynamic AABB tree of boxes widened by ProxyMargin, and uses
 * it for region queries and for finding new contacts. UpdateContacts first validates existing
 * contacts and refits only bodies whose tight box has left their widened box. It then enumerates
 * overlapping leaf pairs, creates any missing body–barricade and body–body contacts, and
 * dispatches the queued notifications. One lock object guards tree edits, contact updates and the
 * query results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vectrics;
using Vectrics.Data;

namespace Horde
{
    public class ProxyTreeScene : Scene
    {
        public bool EnableDiagnostics = false;
        /// <summary>
        /// This margin widens each stored box, so small movements do not require moving the proxy
        /// in the tree.
        /// </summary>
        public float ProxyMargin = 0.3f;

        DynamicAABBTree<Collidable> _dynTree = new DynamicAABBTree<Collidable>();

        private object _lock = new object();

        public ProxyTreeScene() : base()
        {
        }

        public DynamicAABBTree<Collidable> Tree { get { return _dynTree; } }

        public override void Add( Body body )
        {
            lock( _lock )
            {
				// The tree insert happens first, so ProxyID is set before the base scene sees the
				// body.
				body.ProxyID = _dynTree.Insert( body, body.CalculateAABB( ProxyMargin ), body.Flags );
                base.Add( body );
            }
        }

        public override bool Remove( Body body )
        {
            lock( _lock )
            {
                // The tree entry is dropped only if the base scene actually held the body;
                // otherwise ProxyID is left unchanged.
                if( base.Remove( body ) )
                {
					_dynTree.Remove( body.ProxyID );
					body.ProxyID = -1;

                    if( EnableDiagnostics )
                        _dynTree.Validate();

                    return true;
                }
                return false;
            }
        }

        public override void Add( Barricade barricade )
        {
            lock( _lock )
            {
                barricade.ProxyID = _dynTree.Insert( barricade, barricade.CalculateAABB( ProxyMargin ), barricade.Flags );
                base.Add( barricade );

                if( EnableDiagnostics )
                    _dynTree.Validate();
            }
        }

        public override void Remove( Barricade barricade )
        {
            lock( _lock )
            {
				// Unlike body removal, the tree entry is removed before, and regardless of, the
				// base removal.
				_dynTree.Remove( barricade.ProxyID );
				barricade.ProxyID = -1;
                base.Remove( barricade );
                if( EnableDiagnostics )
                    _dynTree.Validate();
            }
        }

        public override IEnumerable<T> Query<T>( int mask )
        {
            return _dynTree.Query( mask ).OfType<T>().Lock( _lock );
        }

        public override IEnumerable<T> Query<T>( Vector2D position, int mask )
        {
            // The tree prunes candidates by box first, then Overlaps keeps only objects that
            // actually cover the point. OfType and Where are LINQ operators that run only when the
            // result is enumerated.
            return _dynTree.Query( ( Rectangle2D aabb ) => aabb.Contains( position ), mask )
                .OfType<T>().Where( c => c.Overlaps( position ) ).Lock( _lock );
        }

        public override IEnumerable<T> Query<T>( Vector2D position, float radius, int mask )
        {
            // Comparing squared distances avoids a square root. Example: radius 2 gives dMax 4.
            float dMax = radius * radius;
            return _dynTree.Query( ( Rectangle2D aabb ) => aabb.DistanceSquared( position ) <= dMax, mask )
                .OfType<T>().Where( c => c.Overlaps( position, radius ) ).Lock( _lock );
        }

        public override IEnumerable<T> Query<T>( Rectangle2D rect, int mask )
        {
            return _dynTree.Query( ( Rectangle2D aabb ) => aabb.Overlaps( rect ), mask )
                .OfType<T>().Where( c => c.Overlaps( rect ) ).Lock( _lock );
        }

        public override IEnumerable<T> Query<T>( LineSegment2D line, int mask )
        {
            return _dynTree.Query( ( Rectangle2D aabb ) => aabb.Overlaps( line ), mask )
                .OfType<T>().Where( c => c.Overlaps( line ) ).Lock( _lock );
        }

        public override IEnumerable<T> Query<T>( LineSegment2D line, float radius, int mask )
        {
            float dMax = radius * radius;
            return _dynTree.Query( ( Rectangle2D aabb ) => aabb.DistanceSquared( line ) <= dMax, mask )
                .OfType<T>().Where( c => c.Overlaps( line, radius ) ).Lock( _lock );
        }

        public IEnumerable<T> QueryFilter<T>( DynamicAABBTree<Collidable>.QueryPredicate filter )
        {
            return _dynTree.Query( filter ).OfType<T>().Lock( _lock );
        }

        public IEnumerable<T> QueryFilter<T>( DynamicAABBTree<Collidable>.QueryPredicate filter, int mask )
        {
            return _dynTree.Query( filter, mask ).OfType<T>().Lock( _lock );
        }

        public override void UpdateContacts()
        {
            lock( _lock )
            {
                ValidateContacts();
                if( EnableDiagnostics )
                     _dynTree.Validate();

                /* Update proxies */
                foreach( var body in _bodies ) {
                    // A body's proxy moves only when its tight box has escaped its stored widened
                    // box. Example: with margin 0.3, a shift of 0.2 needs no move; when one is
                    // needed, the box is widened again.
                    Rectangle2D aabb = _dynTree.GetAABB( body.ProxyID );
                    Rectangle2D queryAABB = body.CalculateAABB( 0 );
                    if( !aabb.Contains( queryAABB ) )
                        _dynTree.Move( body.ProxyID, body.CalculateAABB( ProxyMargin ) );
                }

                if( EnableDiagnostics )
                     _dynTree.Validate();

                /* Find new contacts */
                foreach( var pair in _dynTree.EnumerateOverlappingLeafs( 2, 1 ) ) {
                    if( pair.A.HasContact( pair.B ) )
                        continue;

                    Body body = pair.A as Body;
                    Barricade barr = pair.B as Barricade;

                    if( BodyBarricadeContact.InContact( body, barr ) )
                        QueueContactAddedNotification( BodyBarricadeContact.Create( body, barr ) );
                }

                // Body pairs follow the same rule: skip existing contacts and create one only on
                // real XY overlap.
                foreach( var pair in _dynTree.EnumerateOverlappingLeafs( 2, 2 ) ) {
                    if( pair.A.HasContact( pair.B ) )
                        continue;

                    Body first = pair.A as Body;
                    Body second = pair.B as Body;
                    if( BodyBodyContact.InContact( first, second ) )
                        QueueContactAddedNotification( BodyBodyContact.Create( first, second ) );
                }

                // Notifications are queued during enumeration and dispatched once at the end,
                // still inside the lock.
                DispatchPendingContactNotifications();
            }
        }

        /// <summary>
        /// Checks every body pair and every body–barricade pair directly, in O(n²) time. It prints
        /// and creates any contact that is in range but has none yet.
        /// </summary>
        void ValidateContactsBruteForce()
        {
            lock( _lock )
            {
                // Brute force
                for( int i = 0; i < _bodies.Count - 1; i++ )
                {
                    // Starting j at i + 1 visits each unordered pair exactly once.
                    for( int j = i + 1; j < _bodies.Count; j++ )
                    {
                        Body a = _bodies[i];
                        Body b = _bodies[j];

                        if( BodyBodyContact.InContact( a, b ) )
                        {
                            if( a.Contacts.Any( con => con.IsAbout( a, b ) ) )
                                continue;

                            Console.WriteLine( "#MISSED# (Body) A:" + a.ProxyID + " (Body) B:" + b.ProxyID );

                            Contact c = BodyBodyContact.Create( a, b );
                            QueueContactAddedNotification( c );
                        }
                    }
                }

                foreach( var body in _bodies ) {
                    foreach( var barr in _barricades ) {
                        if( BodyBarricadeContact.InContact( body, barr ) ) {
                            if( body.Contacts.Any( con => con.IsAbout( body, barr ) ) )
                                continue;

                            Console.WriteLine( "#MISSED# (Body) A:" + body.ProxyID + " (Barricade) B:" + barr.ProxyID );

                            Contact c = BodyBarricadeContact.Create( body, barr );
                            QueueContactAddedNotification( c );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These radius queries always throw NotSupportedException; the Query&lt;T&gt; overloads
        /// above cover region lookups.
        /// </summary>
        public override IEnumerable<Barricade> QueryBarricades( Vector2D position, float radius ) { throw new NotSupportedException(); }
        public override IEnumerable<Body> QueryBodies( Vector2D position, float radius ) { throw new NotSupportedException(); }
    }
}
