/*
 * Searches the navigation-rectangle graph with a best-first loop that repeatedly expands the open
 * entry with the lowest F. FindPath is an A*-style search between two rects. The three action-spot
 * searches instead charge one per step, cap the step count and look for spots, or for the rect
 * nearest a spot. The open list, closed set and used-entry list are static, so all instances share
 * them and only one search may run at a time. PathData entries are recycled through a static pool,
 * and a successful search leaves its end entry in _pathEnd for GetPath.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public class PathFinder
    {
        /// <summary>
        /// Static search state shared by every PathFinder. Each search clears it at the start.
        /// </summary>
        private static List<PathData> _open = new List<PathData>(64);
        private static HashSet<NavRect> _closed = new HashSet<NavRect>();
        /// <summary>
        /// Holds every PathData taken during the current search, so ClearUsedData can return all of
        /// them to the pool.
        /// </summary>
        private static List<PathData> _usedData = new List<PathData>(64);
        private Stack<NavRect> _path = new Stack<NavRect>();
        private PathData _pathEnd;
        private IActionSpot _actionSpot;
        /// <summary>
        /// The first constructor fills the pool with 64 entries. It grows whenever a search needs
        /// more, because every used entry, pooled or new, is enqueued afterwards.
        /// </summary>
        private static Queue<PathData> _pathDataPool;

        public PathFinder()
        {
            if (_pathDataPool == null)
            {
                _pathDataPool = new Queue<PathData>(64);
                for (int i = 0; i < 64; i++)
                {
                    _pathDataPool.Enqueue(new PathData());
                }
            }
        }

        public IActionSpot ActionSpot
        {
            get
            {
                return _actionSpot;
            }
        }

        /// <summary>
        /// Reuses a pooled entry when one is left and allocates a new one otherwise. Either way all
        /// four fields are overwritten, so no values from a previous search carry over.
        /// </summary>
        private PathData GetPathData(NavRect node, float f, float g, PathData predecessor = null)
        {
            if (_pathDataPool.Count > 0)
            {
                PathData d = _pathDataPool.Dequeue();

                d.Node = node;
                d.F = f;
                d.G = g;
                d.Predecessor = predecessor;

                return d;
            }

            PathData p = new PathData();
            p.Node = node;
            p.F = f;
            p.G = g;
            p.Predecessor = predecessor;

            return p;
        }

        private void ClearUsedData()
        {
            for (int i = 0; i < _usedData.Count; i++)
            {
                _pathDataPool.Enqueue(_usedData[i]);
            }
            _usedData.Clear();
        }

        /// <summary>
        /// Returns true once endNode is taken from the open list, with _pathEnd at its entry.
        /// Returns false when the open list runs dry.
        /// </summary>
        public bool FindPath(NavRect startNode, NavRect endNode)
        {
            _pathEnd = null;
            _open.Clear();
            _closed.Clear();
            _path.Clear();

            PathData start = GetPathData(startNode, 0, 0, null);
            _open.Add(start);
            _usedData.Add(start);

            while (_open.Count > 0)
            {
                PathData current = null;
                int index = 0;

                // Linear scan for the lowest F. Because the comparison is strict, ties keep the
                // earliest entry in the list.
                for (int i = 0; i < _open.Count; i++)
                {
                    PathData log_data = _open[i];

                    if (current == null || log_data.F < current.F)
                    {
                        index = i;
                        current = log_data;
                    }
                }

                _open.RemoveAt(index);

                if (current.Node == endNode)
                {
                    _pathEnd = current;
                    // Entries go back to the pool here while _pathEnd still points into them, so
                    // GetPath has to be called before the next search reuses those entries.
                    ClearUsedData();

                    return true;
                }

                // A null node or a missing neighbour list ends the search as a failure.
                if (current.Node == null || current.Node.GetNeighbours() == null)
                {
                    return false;
                }

                _closed.Add(current.Node);

                foreach (var neighborNavRect in current.Node.GetNeighbours())
                {
                    if (_closed.Contains(neighborNavRect))
                    {
                        continue;
                    }

                    Vector3 nodePosition = neighborNavRect.Position;
                    float g = current.G;
                    // Step cost is the squared distance between the rects' Position values, so a
                    // neighbour 2 units away adds 4 and an offset of (1,1) adds 2.
                    float tentativeG = g + (current.Node.Position - nodePosition).sqrMagnitude;

                    PathData inOpenFromPosition = null;
                    // Linear lookup of the neighbour in the open list. Only a strictly smaller G
                    // replaces an existing entry.
                    for (int i = 0; i < _open.Count; i++)
                    {
                        PathData log_data = _open[i];

                        if (log_data.Node == neighborNavRect)
                        {
                            inOpenFromPosition = log_data;
                            break;
                        }
                    }

                    if (inOpenFromPosition != null && tentativeG >= inOpenFromPosition.G)
                    {
                        continue;
                    }

                    // F adds the squared distance to the goal as the heuristic. For example, G 4
                    // with the neighbour 3 units from endNode gives F 13.
                    float f = tentativeG + (nodePosition - endNode.Position).sqrMagnitude;

                    if (inOpenFromPosition != null)
                    {
                        // Updating in place keeps the entry in the open list with its cheaper cost
                        // and new predecessor.
                        inOpenFromPosition.F = f;
                        inOpenFromPosition.G = tentativeG;
                        inOpenFromPosition.Predecessor = current;
                    }
                    else
                    {
                        PathData inOpenToPosition = GetPathData(neighborNavRect, f, tentativeG, current);
                        _open.Add(inOpenToPosition);
                        _usedData.Add(inOpenToPosition);
                    }
                }
            }

            ClearUsedData();
            return false;
        }

        /// <summary>
        /// Expands rects outward from startNode and returns the first valid spot of type T found,
        /// or null. Every step costs 1 and F equals G, so rects are taken in order of step count.
        /// For example, maxDistance 3 allows rects up to three steps from the start.
        /// </summary>
        public T FindActionSpot<T>(NavRect startNode, int maxDistance, GameEntity entity) where T : class, IActionSpot
        {
            _pathEnd = null;
            _open.Clear();
            _closed.Clear();
            _path.Clear();

            PathData start = GetPathData(startNode, 0, 0, null);
            _open.Add(start);
            _usedData.Add(start);

            while (_open.Count > 0)
            {
                PathData current = null;
                int index = 0;

                for (int i = 0; i < _open.Count; i++)
                {
                    PathData log_data = _open[i];

                    if (current == null || log_data.F < current.F)
                    {
                        index = i;
                        current = log_data;
                    }
                }

                _open.RemoveAt(index);

                // The spot test runs before the neighbour check, so spots in the start rect itself
                // are found first.
                T spot = TryGetValidActionSpot<T>(current.Node, entity);
                if (spot != null)
                {
                    _pathEnd = current;
                    ClearUsedData();

                    return spot;
                }

                if (current.Node == null || current.Node.GetNeighbours() == null)
                {
                    return null;
                }

                _closed.Add(current.Node);

                foreach (var neighborNavRect in current.Node.GetNeighbours())
                {
                    if (_closed.Contains(neighborNavRect))
                    {
                        continue;
                    }

                    Vector3 nodePosition = neighborNavRect.Position;
                    // Uniform cost of one per step, whatever the rect's size.
                    float g = current.G + 1;

                    // Neighbours beyond maxDistance steps are never opened, which bounds the
                    // search area.
                    if (g > maxDistance)
                    {
                        continue;
                    }

                    PathData inOpenFromPosition = null;
                    for (int i = 0; i < _open.Count; i++)
                    {
                        PathData log_data = _open[i];

                        if (log_data.Node == neighborNavRect)
                        {
                            inOpenFromPosition = log_data;
                            break;
                        }
                    }

                    if (inOpenFromPosition != null && g >= inOpenFromPosition.G)
                    {
                        continue;
                    }

                    float f = g;

                    if (inOpenFromPosition != null)
                    {
                        inOpenFromPosition.F = f;
                        inOpenFromPosition.G = g;
                        inOpenFromPosition.Predecessor = current;
                    }
                    else
                    {
                        PathData inOpenToPosition = GetPathData(neighborNavRect, f, g, current);
                        _open.Add(inOpenToPosition);
                        _usedData.Add(inOpenToPosition);
                    }
                }
            }

            ClearUsedData();
            return null;
        }

        /// <summary>
        /// Runs the same bounded search as FindActionSpot but keeps going, collecting at most one
        /// valid spot per visited rect in visit order. _pathEnd ends at the last rect that yielded
        /// a spot.
        /// </summary>
        public IEnumerable<T> FindAllActionSpots<T>(NavRect startNode, int maxDistance, GameEntity entity) where T : class, IActionSpot
        {
            List<T> result = new List<T>();

            _pathEnd = null;
            _open.Clear();
            _closed.Clear();
            _path.Clear();

            PathData start = GetPathData(startNode, 0, 0, null);
            _open.Add(start);
            _usedData.Add(start);

            while (_open.Count > 0)
            {
                PathData current = null;
                int index = 0;

                for (int i = 0; i < _open.Count; i++)
                {
                    PathData log_data = _open[i];

                    if (current == null || log_data.F < current.F)
                    {
                        index = i;
                        current = log_data;
                    }
                }

                _open.RemoveAt(index);

                T spot = TryGetValidActionSpot<T>(current.Node, entity);
                if (spot != null)
                {
                    _pathEnd = current;

                    result.Add(spot);
                }

                if (current.Node == null || current.Node.GetNeighbours() == null)
                {
                    return result;
                }

                _closed.Add(current.Node);

                foreach (var neighborNavRect in current.Node.GetNeighbours())
                {
                    if (_closed.Contains(neighborNavRect))
                    {
                        continue;
                    }

                    Vector3 nodePosition = neighborNavRect.Position;
                    float g = current.G + 1;

                    if (g > maxDistance)
                    {
                        continue;
                    }

                    PathData inOpenFromPosition = null;
                    for (int i = 0; i < _open.Count; i++)
                    {
                        PathData log_data = _open[i];

                        if (log_data.Node == neighborNavRect)
                        {
                            inOpenFromPosition = log_data;
                            break;
                        }
                    }

                    if (inOpenFromPosition != null && g >= inOpenFromPosition.G)
                    {
                        continue;
                    }

                    float f = g;

                    if (inOpenFromPosition != null)
                    {
                        inOpenFromPosition.F = f;
                        inOpenFromPosition.G = g;
                        inOpenFromPosition.Predecessor = current;
                    }
                    else
                    {
                        PathData inOpenToPosition = GetPathData(neighborNavRect, f, g, current);
                        _open.Add(inOpenToPosition);
                        _usedData.Add(inOpenToPosition);
                    }
                }
            }

            ClearUsedData();
            return result;
        }

        /// <summary>
        /// Asks the current instance's PathManager, through the service locator, for a spot of type
        /// T within range of the entity's cell. It then explores up to range steps from startNode
        /// to find the rect whose Center lies nearest that spot's world position. The result is the
        /// closest cell point in that rect. When no spot comes back, it returns Vector3.zero with
        /// spot null.
        /// </summary>
        public Vector3 FindPositionInActionSpotRange<T>(NavRect startNode, int range, GameEntity entity, 
            out IActionSpot spot) where T : class, IActionSpot
        {
            _pathEnd = null;
            _open.Clear();
            _closed.Clear();
            _path.Clear();

            T actionSpot = ServiceLocator.Instance.GetService<IInstanceManager>().Current.PathManager.GetNearestActionSpot<T>(entity, entity.Spatial.Cell, range);
            // Stored so that ActionSpot can report the chosen spot after the call.
            _actionSpot = actionSpot;

            if (actionSpot == null)
            {
                spot = null;
                return Vector3.zero;
            }

            PathData start = GetPathData(startNode, 0, 0, null);
            NavRect fromRect = null;

            _open.Add(start);
            _usedData.Add(start);

            float dist = float.MaxValue;

            while (_open.Count > 0)
            {
                PathData current = null;
                int index = 0;

                for (int i = 0; i < _open.Count; i++)
                {
                    PathData log_data = _open[i];

                    if (current == null || log_data.F < current.F)
                    {
                        index = i;
                        current = log_data;
                    }
                }

                _open.RemoveAt(index);

                // Distance is measured to the rect's Center, but the returned point is a cell
                // corner inside the rect chosen here.
                float distanceToTarget = Vector3.Distance(actionSpot.WorldPos, current.Node.Center);
                if (distanceToTarget < dist)
                {
                    dist = distanceToTarget;
                    fromRect = current.Node;
                }

                if (current.Node == null || current.Node.GetNeighbours() == null)
                {
                    // Leaves the loop but keeps the best rect found so far, where the other
                    // searches return at once.
                    break;
                }

                _closed.Add(current.Node);

                foreach (var neighborNavRect in current.Node.GetNeighbours())
                {
                    if (_closed.Contains(neighborNavRect))
                    {
                        continue;
                    }

                    Vector3 nodePosition = neighborNavRect.Position;
                    float g = current.G + 1;

                    if (g > range)
                    {
                        continue;
                    }

                    PathData inOpenFromPosition = null;
                    for (int i = 0; i < _open.Count; i++)
                    {
                        PathData log_data = _open[i];

                        if (log_data.Node == neighborNavRect)
                        {
                            inOpenFromPosition = log_data;
                            break;
                        }
                    }

                    if (inOpenFromPosition != null && g >= inOpenFromPosition.G)
                    {
                        continue;
                    }

                    float f = g;

                    if (inOpenFromPosition != null)
                    {
                        inOpenFromPosition.F = f;
                        inOpenFromPosition.G = g;
                        inOpenFromPosition.Predecessor = current;
                    }
                    else
                    {
                        PathData inOpenToPosition = GetPathData(neighborNavRect, f, g, current);
                        _open.Add(inOpenToPosition);
                        _usedData.Add(inOpenToPosition);
                    }
                }
            }

            ClearUsedData();

            spot = _actionSpot;
            return fromRect.GetClosestPointToPosition(_actionSpot.WorldPos);
        }

        /// <summary>
        /// Returns the first spot in the rect that is of type T, unoccupied and allowed for the
        /// entity. Later matches in the same rect are ignored.
        /// </summary>
        private T TryGetValidActionSpot<T>(NavRect rect, GameEntity entity) where T : class, IActionSpot
        {
            foreach (var spot in rect.GetActionSpots())
            {
                if (spot is T && !spot.Occupied && spot.MayInteract(entity))
                {
                    return spot as T;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks Predecessor links from _pathEnd back to the start, pushing each node, which leaves
        /// the start rect on top so popping gives travel order. Every search clears _path, so the
        /// stack is built once per search and then returned as is. Without a successful search it
        /// stays empty.
        /// </summary>
        public Stack<NavRect> GetPath()
        {
            if (_pathEnd != null && _path.Count == 0)
            {
                _path = new Stack<NavRect>();

                for (PathData current = _pathEnd; current != null; current = current.Predecessor)
                {
                    _path.Push(current.Node);
                }
            }

            return _path;
        }

        /// <summary>
        /// Per-rect search bookkeeping: G is the cost from the start, F the value the open list is
        /// ordered by, and Predecessor the entry this rect was reached from.
        /// </summary>
        private class PathData
        {
            public float F;
            public float G;
            public NavRect Node;
            public PathData Predecessor;
        }
    }
}
