/*
 * Implements the scene's queries and contact detection as linear scans over the body and barricade
 * lists, with no spatial index. Each query is a lazy iterator that yields matching bodies first
 * and then matching barricades, so results reflect the lists as they are during enumeration.
 * UpdateContacts runs one contact pass. Validation queues removals, pairwise tests create and
 * queue new contacts, and a single dispatch then reports the removals before the additions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Vectrics;


namespace Horde
{
    public class SimpleScene : Scene
    {
        #region Collection Queries

        /// <summary>
        /// The test (Flags &amp; mask) == mask requires every bit of mask to be set. With Flags
        /// 0b0110, mask 0b0010 matches, but mask 0b0011 does not, because 0b0110 &amp; 0b0011 is
        /// 0b0010. Mask 0 matches everything. Every masked query below uses this same test.
        /// </summary>
        public override IEnumerable<T> Query<T>(Vector2D position, int mask)
        {
            foreach (T c in _bodies.OfType<T>())
            {
                if (c.Overlaps(position) && (c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
            foreach (T c in _barricades.OfType<T>())
            {
                if (c.Overlaps(position) && (c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// This overload filters by type and mask only, with no geometric test.
        /// </summary>
        public override IEnumerable<T> Query<T>(int mask)
        {
            foreach (T c in _bodies.OfType<T>())
            {
                if ((c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
            foreach (T c in _barricades.OfType<T>())
            {
                if ((c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
        }

        public override IEnumerable<T> Query<T>(Rectangle2D aabb, int mask)
        {
            foreach (T c in _bodies.OfType<T>())
            {
                if (c.Overlaps(aabb) && (c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
            foreach (T c in _barricades.OfType<T>())
            {
                if (c.Overlaps(aabb) && (c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// Indexed loops run the cheap type and flag checks before the overlap test. Count is
        /// reread on each step, so items appended during enumeration are also visited.
        /// </summary>
        public override IEnumerable<T> Query<T>(Vector2D position, float radius, int mask)
        {
            for (int i = 0; i < _bodies.Count; i++)
            {
                Collidable body = _bodies[i];
                if (body is T && ((body.Flags & mask) == mask) && body.Overlaps(position, radius))
                {
                    yield return body as T;
                }
            }
            for (int i = 0; i < _barricades.Count; i++)
            {
                Collidable barr = _barricades[i];
                if (barr is T && ((barr.Flags & mask) == mask) && barr.Overlaps(position, radius))
                {
                    yield return barr as T;
                }
            }
        }

        /// <summary>
        /// This behaves like the ray-and-radius overload below with a radius of 0.
        /// </summary>
        public override IEnumerable<T> Query<T>(LineSegment2D ray, int mask)
        {
            foreach (T c in _bodies.OfType<T>())
            {
                if (c.Overlaps(ray, 0) && (c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
            foreach (T c in _barricades.OfType<T>())
            {
                if (c.Overlaps(ray, 0) && (c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
        }

        public override IEnumerable<T> Query<T>(LineSegment2D ray, float radius, int mask)
        {
            foreach (T c in _bodies.OfType<T>())
            {
                if (c.Overlaps(ray, radius) && (c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
            foreach (T c in _barricades.OfType<T>())
            {
                if (c.Overlaps(ray, radius) && (c.Flags & mask) == mask)
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// There is no type or mask filter here. The count is read once when enumeration starts, so
        /// barricades appended during enumeration are not visited.
        /// </summary>
        public override IEnumerable<Barricade> QueryBarricades(Vector2D position, float radius)
        {
            int barricadesCount = _barricades.Count;
            for (int i = 0; i < barricadesCount; i++)
            {
                Barricade barr = _barricades[i];
                if (barr.Overlaps(position, radius))
                {
                    yield return barr;
                }
            }
        }

        /// <summary>
        /// Same pattern as QueryBarricades, applied to bodies.
        /// </summary>
        public override IEnumerable<Body> QueryBodies(Vector2D position, float radius)
        {
            int bodyCount = _bodies.Count;
            for (int i = 0; i < bodyCount; i++)
            {
                Body body = _bodies[i];
                if (body.Overlaps(position, radius))
                {
                    yield return body;
                }
            }
        }

        #endregion

        #region Contacts

        /// <summary>
        /// Validation comes first, so contacts that fail Validate are queued for removal in the
        /// same pass that queues new contacts. The single dispatch at the end then reports all
        /// removals before all additions.
        /// </summary>
        public override void UpdateContacts()
        {
            ValidateContacts();

            UpdateBodyBodyContacts();
            UpdateBodyBarricadeContacts();

            DispatchPendingContactNotifications();
        }

        /// <summary>
        /// Each unordered pair is tested once, since j starts at i+1. For example, 4 bodies give
        /// 3+2+1 = 6 tests. An existing contact is looked for only in body1's list, using
        /// IsAbout(body1, body2), and a new contact is created and queued only when none is found.
        /// </summary>
        void UpdateBodyBodyContacts()
        {
            for (int i = 0; i < _bodies.Count - 1; i++)
            {
                for (int j = i + 1; j < _bodies.Count; j++)
                {
                    Body body1 = _bodies[i];
                    Body body2 = _bodies[j];
                    if (BodyBodyContact.InContact(body1, body2))
                    {
                        bool found = false;
                        for (int k = 0; k < body1.Contacts.Count; k++)
                        {
                            Contact c = body1.Contacts[k];
                            if (c.IsAbout(body1,body2))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            continue;
                        }
                        Contact con = BodyBodyContact.Create(body1,body2);
                        QueueContactAddedNotification(con);
                    }
                }
            }
        }

        /// <summary>
        /// Every body is tested against every barricade, so 3 bodies and 2 barricades give 6 tests.
        /// Both counts are read once at the start of the pass.
        /// </summary>
        void UpdateBodyBarricadeContacts()
        {
            int numBods = _bodies.Count;
            int numBars = _barricades.Count;
            for (int i = 0; i < numBods; i++)
            {
                Body body = _bodies[i];
                for (int j = 0; j < numBars; j++)
                {
                    Barricade barricade = _barricades[j];
                    if (BodyBarricadeContact.InContact(body, barricade))
                    {

                        bool found = false;
                        // kk fixes the contact count at the start of the duplicate scan, and the
                        // scan stops at the first contact that IsAbout this body and barricade.
                        for (int k = 0, kk = body.Contacts.Count; k < kk; k++)
                        {
                            Contact c = body.Contacts[k];
                            if (c.IsAbout(body, barricade))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            continue;
                        }
                        // Created only when the body has no contact about this barricade yet, then
                        // queued for the ContactsAdded batch.
                        BodyBarricadeContact con = BodyBarricadeContact.Create(body, barricade);
                        QueueContactAddedNotification(con);
                    }
                }
            }
        }

        #endregion
    }
}
