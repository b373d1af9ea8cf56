/*
 * Holds the scene's bodies and barricades, raises events when they are added or removed, and
 * batches contact changes into removal and addition notifications. Subclasses supply the spatial
 * queries and UpdateContacts. Contact changes go into two pending lists through the Queue methods
 * and reach subscribers only when DispatchPendingContactNotifications runs. That happens inside
 * both Remove methods, and otherwise the subclass must call it. Removing a body or barricade
 * detaches its contacts and dispatches those removals before the removal event itself is raised.
 */
using Horde.Simulation;
using System.Collections.Generic;
using System.Linq;
using Vectrics;


namespace Horde
{
    public abstract class Scene : ISimulationTarget
    {
        /// <summary>
        /// Pending notifications, filled by the Queue methods and emptied by
        /// DispatchPendingContactNotifications.
        /// </summary>
        private List<Contact> _addedContacts = new List<Contact>();
        private List<Contact> _removedContacts = new List<Contact>();

        public event ContactsEventHandler ContactsAdded;
        /// <summary>
        /// A contact is queued only if ContactsAdded has a subscriber at that moment, so contacts
        /// found while nobody listens are never reported, even to a handler that subscribes before
        /// the next dispatch.
        /// </summary>
        protected virtual void QueueContactAddedNotification(Contact c)
        {
            if (ContactsAdded != null)
            {
                _addedContacts.Add(c);
            }
        }


        public event ContactsEventHandler ContactsRemoved;
        protected virtual void QueueContactRemovedNotification(Contact c)
        {
            if (ContactsRemoved != null)
            {
                _removedContacts.Add(c);
            }
        }

        /// <summary>
        /// Removals are sent before additions, each as one batch. Handlers receive the pending list
        /// itself, which is cleared right after they return, so a handler that needs the contacts
        /// later must copy them. Both lists are cleared even when no one is subscribed.
        /// </summary>
        protected void DispatchPendingContactNotifications()
        {
            if (ContactsRemoved != null)
            {
                ContactsRemoved(_removedContacts);
            }
            _removedContacts.Clear();
            if (ContactsAdded != null)
            {
                ContactsAdded(_addedContacts);
            }
            _addedContacts.Clear();
        }

        public event BodyEventHandler BodyAdded;
        protected virtual void NotifyBodyAdded(Body b)
        {
            if (BodyAdded != null)
            {
                BodyAdded(b);
            }
        }

        public event BodyEventHandler BodyRemoved;
        protected virtual void NotifyBodyRemoved(Body b)
        {
            if (BodyRemoved != null)
            {
                BodyRemoved(b);
            }
        }


        public event BarricadeEventHandler BarricadeAdded;
        protected virtual void NotifyBarricadeAdded(Barricade b)
        {
            if (BarricadeAdded != null)
            {
                BarricadeAdded(b);
            }
        }

        public event BarricadeEventHandler BarricadeRemoved;
        protected virtual void NotifyBarricadeRemoved(Barricade b)
        {
            if (BarricadeRemoved != null)
            {
                BarricadeRemoved(b);
            }
        }


        public delegate void ContactsEventHandler(IEnumerable<Contact> contacts);
        public delegate void BodyEventHandler(Body b);
        public delegate void BarricadeEventHandler(Barricade c);

        #region Queries

        /// <summary>
        /// SimpleScene implements these by yielding items whose Flags contain every bit of mask.
        /// </summary>
        public abstract IEnumerable<T> Query<T>(int mask) where T : Collidable;

        public abstract IEnumerable<T> Query<T>(Vector2D position, int mask) where T : Collidable;

        public abstract IEnumerable<T> Query<T>(Rectangle2D aabb, int mask) where T : Collidable;

        public abstract IEnumerable<T> Query<T>(Vector2D position, float radius, int mask) where T : Collidable;

        public abstract IEnumerable<T> Query<T>(LineSegment2D ray, int mask) where T : Collidable;

        public abstract IEnumerable<T> Query<T>(LineSegment2D ray, float radius, int mask) where T : Collidable;

        public abstract IEnumerable<Barricade> QueryBarricades(Vector2D position, float radius);

        public abstract IEnumerable<Body> QueryBodies(Vector2D position, float radius);

        #endregion

        #region Collidable interface

        /// <summary>
        /// Bodies returns this live list rather than a copy, so calling Add or Remove while
        /// enumerating Bodies makes that enumeration throw.
        /// </summary>
        protected List<Body> _bodies = new List<Body>();

        public IEnumerable<Body> Bodies
        {
            get { return _bodies; }
        }

        public virtual void Add(Body body)
        {
            _bodies.Add(body);
            NotifyBodyAdded(body);
        }

        /// <summary>
        /// If the body is not in the scene, this returns false and does nothing else. The contact
        /// loop walks a ToList snapshot, so it keeps working if contact.Remove alters
        /// body.Contacts.
        /// </summary>
        public virtual bool Remove(Body body)
        {
            if (_bodies.Remove(body))
            {
                // This must happen before we notify of the removal of the other bodies, lest
                // the simulation try to update the body (and its contacts) after it has been
                // removed...
                foreach (var contact in body.Contacts.ToList())
                {
                    contact.Remove();
                    QueueContactRemovedNotification(contact);
                }
                // This also flushes any removals or additions already pending, so subscribers hear
                // of them before BodyRemoved fires.
                DispatchPendingContactNotifications();

                NotifyBodyRemoved(body);
                
                return true;
            }
            return false;
        }

        protected List<Barricade> _barricades = new List<Barricade>();

        public IEnumerable<Barricade> Barricades
        {
            get { return _barricades; }
        }

        public virtual void Add(Barricade barricade)
        {
            _barricades.Add(barricade);
            NotifyBarricadeAdded(barricade);
        }

        /// <summary>
        /// Unlike Remove(Body), this ignores the result of the list removal, so contacts are
        /// detached and BarricadeRemoved is raised even for a barricade that was not in the scene.
        /// </summary>
        public virtual void Remove(Barricade barricade)
        {
            _barricades.Remove(barricade);

            // This must happen before we notify of the removal of the barricade, lest the
            // simulation try to update the body (and its contacts) after the barricade has
            // been removed...
            foreach (var contact in barricade.Contacts.ToList())
            {
                contact.Remove();
                QueueContactRemovedNotification(contact);
            }
            DispatchPendingContactNotifications();
            
            NotifyBarricadeRemoved(barricade);
        }

        #endregion

        #region Contacts

        public IEnumerable<Contact> Contacts
        {
            get
            {
                // The lists are read lazily on each enumeration, so the result reflects the scene
                // at the moment it is consumed.
                foreach (Body body in _bodies)
                {
                    // All contacts are present at least twice (each body has it). To
                    // keep things simple, we only return a contact when we ask the body
                    // it is *about*.
                    foreach (var contact in body.Contacts)
                    {
                        if (contact.Body == body) yield return contact;
                    }
                }
            }
        }

        public abstract void UpdateContacts();

        public void ValidateContacts()
        {
            foreach (Body b in _bodies)
            {
                int bcCnt = b.Contacts.Count;
                // Each body's contacts are walked from the last index down, so a contact removed
                // during Validate does not shift the indices still to be visited. A body with no
                // contacts is skipped.
                int i = bcCnt - 1;
                if (i == -1) continue;

                // The contacts are removed as iterator goes towards the beginning of the list
                // and we need to check all the possibilities
                for (; i >= 0; i--)
                {
                    // Any exception from indexing or Validate is swallowed, and the loop moves on
                    // to the next lower index.
                    try
                    {
                        var c = b.Contacts[i];

                        if (!c.Validate())
                        {
                            // Removals are only queued here, so the caller must dispatch
                            // afterwards, as SimpleScene.UpdateContacts does.
                            QueueContactRemovedNotification(c);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        #endregion
    }
}
