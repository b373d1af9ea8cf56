/*
 * Models walkable space as axis-aligned rectangles that keep a symmetric neighbour list. When one
 * rect finds another touching it, it registers itself with that rect too, and clearing deregisters
 * it on both sides. Neighbours come from scanning every rect of the assigned PathManager, so
 * SetManager must run before any neighbour query or action-spot lookup.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public class NavRect
    {
        private PathManager _pathManager;

        private List<NavRect> _neighbours = new List<NavRect>();

        public Rectangle2D Area { get; private set; }

        public Vector3 Position { get; private set; }

        public Vector3 Center
        {
            get
            {
                return new Vector3(Area.X + Area.Width / 2f, 0, Area.Y + Area.Height / 2f);
            }
        }

        public bool StrollingArea { get; private set; }

        public NavRect(int x, int y, int width, int height, bool strollingArea)
        {
            Area = new Rectangle2D(x, y, width, height);
            StrollingArea = strollingArea;
            // Position is built from Area's X, Y and Z, while Center puts Area's Y into the z
            // component.
            Position = new Vector3(Area.X, Area.Y, Area.Z);
        }

        public Cell GetClosestCellToPosition(Vector3 position)
        {
            Vector3 closestPoint = GetClosestPointToPosition(position);
            return CellExtensions.FromWorldToCell(closestPoint);
        }

        /// <summary>
        /// Scans each integer cell corner in the rect. For example, Area (2,3) sized 2x1 with
        /// position (5,0,3.4) tests (2,0,3) and (3,0,3) and returns (3,0,3). A zero-sized area
        /// returns its corner.
        /// </summary>
        public Vector3 GetClosestPointToPosition(Vector3 position)
        {
            float closestSoFar = float.MaxValue;
            Vector3 closestCell = new Vector3(Area.X, 0, Area.Y);

            for (int x = Area.X; x < Area.X + Area.Width; x++)
            {
                for (int y = Area.Y; y < Area.Y + Area.Height; y++)
                {
                    Vector3 c = new Vector3(x, 0, y);
                    float distance = Vector3.Distance(position, c);

                    if (distance < closestSoFar)
                    {
                        closestSoFar = distance;
                        closestCell = c;
                    }
                }
            }

            return closestCell;
        }

        /// <summary>
        /// Throws if a manager is already set, so a rect belongs to one manager. The neighbour scan
        /// then runs immediately.
        /// </summary>
        public void SetManager(PathManager manager)
        {
            if (_pathManager != null)
            {
                throw new Exception("pathManager alreadey set");
            }

            _pathManager = manager;
            RefreshNeighbours();
        }

        public void Removed()
        {
            ClearNeighbours();
        }

        public void MoveTo(int posX, int posY)
        {
            Area.X = posX;
            Area.Y = posY;
            // Neighbours are dropped on both sides and searched again, since the old contacts no
            // longer hold after the move.
            Position = new Vector3(Area.X, Area.Y, Area.Z);
            ClearNeighbours();
            RefreshNeighbours();
        }

        public IEnumerable<NavRect> GetNeighbours()
        {
            // An empty list triggers a rescan, so a rect with no neighbours scans all of the
            // manager's rects on every call.
            if (_neighbours.Count == 0)
                RefreshNeighbours();

            return _neighbours;
        }

        public bool HasNeighbour(NavDirection dir)
        {
            if (_neighbours.Count == 0)
                RefreshNeighbours();

            foreach (var n in _neighbours)
            {
                bool sameDir = false;

                switch (dir)
                {
                    case NavDirection.Left:
                        // Left means the neighbour's right edge lies on this rect's left edge. The
                        // other directions compare edges the same way.
                        sameDir = n.Area.X2 == Area.X;
                        break;

                    case NavDirection.Right:
                        sameDir = n.Area.X == Area.X2;
                        break;

                    case NavDirection.Top:
                        sameDir = n.Area.Y2 == Area.Y;
                        break;

                    case NavDirection.Bottom:
                        sameDir = n.Area.Y == Area.Y2;
                        break;
                }

                if (sameDir)
                    return true;
            }

            return false;
        }

        public IEnumerable<IActionSpot> GetActionSpots()
        {

            return _pathManager.GetActionSpotsInNavRect(this);
        }

        public Vector3 GetMoveTargetForRect(NavRect rect)
        {

            // Keeps the target a quarter of the size, and at least 0.5, inside the rect. For
            // example, width 4 gives inset 1 and a random offset between 1 and 3.
            float insideDistance = System.Math.Max(rect.Area.Width / 4f, 0.5f);
            float pos = UnityEngine.Random.Range(insideDistance, rect.Area.Width - insideDistance);
            float insideDistanceY = System.Math.Max(rect.Area.Height / 4f, 0.5f);
            float posY = UnityEngine.Random.Range(insideDistanceY, rect.Area.Height - insideDistanceY);

            // When rect lies to the left, the target sits just inside its right edge. Any layout
            // not matched by the three tests falls to the last return, which insets from rect's
            // Area.Y edge.
            if (Area.X == rect.Area.X2)
            {
                return new Vector3(rect.Area.X2 - insideDistance, 0, rect.Area.Y + posY);
            }

            if (Area.X2 == rect.Area.X)
            {
                return new Vector3(rect.Area.X + insideDistance, 0, rect.Area.Y + posY);
            }

            if (Area.Y == rect.Area.Y2)
            {
                return new Vector3(rect.Area.X + pos, 0, rect.Area.Y2 - insideDistance);
            }

            return new Vector3(rect.Area.X + pos, 0, rect.Area.Y + insideDistance);
        }

        private void RefreshNeighbours()
        {
            _neighbours.Clear();

            foreach (var r in _pathManager.GetNavRects())
            {
                if (r != this)
                {

                    //better filter, to improve performance
                    if (r.Area.X <= Area.X2 && r.Area.X2 >= Area.X && r.Area.Y <= Area.Y2 && r.Area.Y2 >= Area.Y)
                    {

                        // The bounds test above is inclusive, so rects sharing only an edge pass
                        // it, and HasContact makes the final decision.
                        if (Area.HasContact(r.Area))
                        {

                            _neighbours.Add(r);
                            // Registering on the other side keeps the relation symmetric without
                            // that rect rescanning.
                            r.RegisterNeighbour(this);
                        }
                    }
                }
            }
        }

        private void ClearNeighbours()
        {
            foreach (var n in GetNeighbours())
            {
                n.DeregisterNeighbour(this);
            }

            _neighbours.Clear();
        }

        /// <summary>
        /// Duplicate registrations are ignored.
        /// </summary>
        public void RegisterNeighbour(NavRect n)
        {
            if (!_neighbours.Contains(n))
                _neighbours.Add(n);
        }

        public void DeregisterNeighbour(NavRect n)
        {
            _neighbours.Remove(n);
        }
    }
}
