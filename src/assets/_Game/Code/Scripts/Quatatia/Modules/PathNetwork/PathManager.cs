/*
 * Keeps the list of walkable navigation rectangles and a grid index of action spots, answers
 * spatial queries over both, and runs registered callbacks when the network changes. The
 * constructor subscribes to CompleteParkHandledMessage. When that message reaches the instance's
 * current manager, the manager marks itself initialized, finds the entrance rectangle from the
 * ticket office's first action spot and sends the first change notification. Adding or removing
 * rectangles also notifies, but NotifyOfPathNetworkChange does nothing until that flag is set.
 * Action spots are indexed by cell X, then cell Y. DeInitialize releases the bus subscription.
 */
using JetBrains.Annotations;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GalsaNia.Core.Game;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Park.Messages;

    [UsedImplicitly]
    public class PathManager
	{
        private readonly IMessageBus _bus;
        /// <summary>
        /// Stays false until OnCompleteParkHandled runs for this manager, and until then every
        /// change notification is dropped.
        /// </summary>
        private bool _parkInitialized;

        public PathManager(IMessageBus bus)
        {
            _bus = bus;
            _parkInitialized = false; 
            // The token is stored in _tokens so DeInitialize can unsubscribe. Field initializers
            // run before the constructor body, so the list already exists at this point.
            AddSubscribtionForCleanup( _bus.Subscribe< CompleteParkHandledMessage>(OnCompleteParkHandled));
        }

        private readonly List<NavRect> _navRects = new List<NavRect>();

        /// <summary>
        /// The outer key is the cell X and the inner key is the cell Y; each entry holds every spot
        /// on that cell. A HashSet means registering the same spot twice keeps one entry.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, HashSet<IActionSpot>>> _actionSpotsByXByY = new Dictionary<int, Dictionary<int, HashSet<IActionSpot>>>();

        /// <summary>
        /// Null until the park is completed, and still null afterwards if no rectangle contains the
        /// ticket office spot's cell.
        /// </summary>
        public NavRect ParkEntrance { get; private set; }

		public bool Initialized {get{ return _parkInitialized;}}

        private void OnCompleteParkHandled(CompleteParkHandledMessage msg)
        {
            // The message reaches every subscribed manager. Only the manager belonging to the
            // current instance goes on; any other returns here unchanged.
            if (ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Park.IInstanceManager>().Current.PathManager != this)
            {
                return;
            }
            _parkInitialized = true;
            // First() throws InvalidOperationException if the ticket office module has no action
            // spots, and the flag above is already set by then.
            ParkEntrance = GetNavRectContainingCell(ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.TicketOffice.ITicketOfficeManager>().TicketOffice.GetModule<WorldActionSpotProviderModule>().ActionSpots.First().Cell);
            // This is the first notification that reaches listeners; rectangles added before
            // initialization produced no callbacks.
            NotifyOfPathNetworkChange();
        }
        public void AddNavRect(NavRect rect)
        {
            _navRects.Add(rect);
            rect.SetManager(this);
            NotifyOfPathNetworkChange();
        }

        /// <summary>
        /// Sends one notification for the whole batch instead of one per rectangle.
        /// </summary>
        public void AddNavRects(IEnumerable<NavRect> rects)
        {
            foreach (var rect in rects)
            {
                _navRects.Add(rect);
                rect.SetManager(this);
            }

            NotifyOfPathNetworkChange();
        }

        public void RemoveNavRect(NavRect rect)
        {
            // If the rectangle is not in the list, Remove does nothing, but Removed() and the
            // notification still run.
            _navRects.Remove(rect);
            rect.Removed();
            NotifyOfPathNetworkChange();
        }

        public void RemoveNavRects(IEnumerable<NavRect> rects)
        {
            foreach(var rect in rects)
            {
                _navRects.Remove(rect);
                rect.Removed();
            }

            NotifyOfPathNetworkChange();
        }

        /// <summary>
        /// Returns the backing list itself, so enumerating it while rectangles are added or removed
        /// throws InvalidOperationException.
        /// </summary>
        public IEnumerable<NavRect> GetNavRects()
        {
            return _navRects;
        }

        public IEnumerable<NavRect> GetNavRectsInPark(bool strollingAreasOnly = false)
        {
            foreach (NavRect rect in _navRects)
            {
                // Rectangles whose area starts below Y 20 are not yielded. For example, Y 19 is
                // skipped and Y 20 is kept.
                if (rect.Area.Y < 20) 
                {
                    continue;
                }

                if (strollingAreasOnly && !rect.StrollingArea) 
                {
                    continue;
                }

                yield return rect;
            }
        }

        /// <summary>
        /// Lazily flattens the index; the order follows dictionary enumeration, not position.
        /// </summary>
        public IEnumerable<IActionSpot> GetActionSpots()
        {
            foreach (var dict in _actionSpotsByXByY.Values)
            {
                foreach (var actionSpots in dict.Values)
                {
                    foreach (var spot in actionSpots)
                    {
                        yield return spot;
                    }
                }
            }
        }

        /// <summary>
        /// A linear scan in insertion order, so where rectangles overlap the earliest added one
        /// wins. Returns null when no rectangle contains the cell.
        /// </summary>
        public NavRect GetNavRectContainingCell(Cell cell)
        {
            int navRectCount = _navRects.Count;
            for (int i = 0; i < navRectCount; i++)
            {
                NavRect rect = _navRects[i];
                if (rect.Area.Contains(cell))
                {
                    return rect;
                }
            }

            return null;
        }

        public NavRect GetClosestNavRectToPosition(Cell position)
        {
            // The cell's Y becomes world Z at height 0.
            return GetClosestNavRectToPosition(new UnityEngine.Vector3(position.X, 0, position.Y));
        }

        /// <summary>
        /// Only strolling areas count, measured from each rectangle's Center. The strict &lt; keeps
        /// the first one found on ties, and the result is null if no strolling area exists.
        /// </summary>
        public NavRect GetClosestNavRectToPosition(UnityEngine.Vector3 position)
        {
            float distance = float.MaxValue;
            NavRect result = null;

            foreach (NavRect navRect in _navRects)
            {
                if (!navRect.StrollingArea)
                {
                    continue;
                }

                float distanceToPosition = UnityEngine.Vector3.Distance(navRect.Center, position);

                if (distanceToPosition < distance)
                {
                    result = navRect;
                    distance = distanceToPosition;
                }
            }

            return result;
        }

        public IEnumerable<IActionSpot> GetActionSpotsInNavRect(NavRect rect)
        {
            // X2 and Y2 are exclusive bounds. For example, X 2 with X2 5 scans columns 2, 3 and 4.
            int endX = rect.Area.X2;
            int endY = rect.Area.Y2;

            for (int i = rect.Area.X; i < endX; i++)
            {
                for (int j = rect.Area.Y; j < endY; j++)
                {
                    Dictionary<int, HashSet<IActionSpot>> spotsByY;
                    HashSet<IActionSpot> spots;
                    // TryGetValue on both levels skips cells that never had a spot without
                    // throwing.
                    if (_actionSpotsByXByY.TryGetValue(i, out spotsByY) && spotsByY.TryGetValue(j, out spots))
                    {
                        foreach (var spot in spots)
                        {
                            yield return spot;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches in growing square rings and returns the first match, so "nearest" means the
        /// smallest ring, with a fixed order inside each ring. range is exclusive: 1 checks only
        /// the centre, and 0 or less returns null. For cell (5,5) and rad 1, the cells checked are
        /// (4,4), (5,4), (6,4), (6,5), (6,6), (5,6), (4,6) and (4,5), each corner once.
        /// </summary>
        public T GetNearestActionSpot<T>(GameEntity entity, Cell cell, int range) where T : class, IActionSpot
        {
            for (int rad = 0; rad < range; rad++)
            {
                int startX = cell.X - rad;
                int startY = cell.Y - rad;
                int endX = cell.X + rad;
                int endY = cell.Y + rad;

                // At rad 0 the four edge loops run zero times, because start equals end, so the
                // centre needs this separate check.
                if (rad == 0)
                {
                    var centreSpot = GetActionSpot<T>(entity, cell.X, cell.Y);
                    if (centreSpot != null)
                    {
                        return centreSpot;
                    }
                }

                for (int i = startX; i < endX; i++)
                {
                    var actionSpot = GetActionSpot<T>(entity, i, startY);
                    if (actionSpot != null)
                    {
                        return actionSpot;
                    }
                }

                for (int i = startY; i < endY; i++)
                {
                    var actionSpot = GetActionSpot<T>(entity, endX, i);
                    if (actionSpot != null)
                    {
                        return actionSpot;
                    }
                }

                for (int i = endX; i > startX; i--)
                {
                    var actionSpot = GetActionSpot<T>(entity, i, endY);
                    if (actionSpot != null)
                    {
                        return actionSpot;
                    }
                }

                for (int i = endY; i > startY; i--)
                {
                    var actionSpot = GetActionSpot<T>(entity, startX, i);
                    if (actionSpot != null)
                    {
                        return actionSpot;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The type must match T exactly (GetType() == typeof(T)), so subclasses of T are not
        /// returned. The spot must also be unoccupied and accept the entity.
        /// </summary>
        private T GetActionSpot<T>(GameEntity entity, int x, int y) where T : class, IActionSpot
        {
            if (_actionSpotsByXByY.ContainsKey(x) && _actionSpotsByXByY[x].ContainsKey(y))
            {
                var actionSpot = _actionSpotsByXByY[x][y].FirstOrDefault(each => each.GetType() == typeof(T) && !each.Occupied && each.MayInteract(entity));
                return actionSpot as T;
            }
            return null;
        }

        /// <summary>
        /// Creates the inner dictionary and set on first use. The spot's Cell is read now, and
        /// UnRegisterActionSpot reads it again, so both calls must see the same cell.
        /// </summary>
        public void RegisterActionSpot(IActionSpot spot)
        {
            int x = spot.Cell.X;
            int y = spot.Cell.Y;

            Dictionary<int, HashSet<IActionSpot>> spotsByY;
            HashSet<IActionSpot> spots;

            if (!_actionSpotsByXByY.TryGetValue(x, out spotsByY))
            {
                spotsByY = new Dictionary<int, HashSet<IActionSpot>>();
                _actionSpotsByXByY.Add(x, spotsByY);
            }

            if (!spotsByY.TryGetValue(y, out spots))
            {
                spots = new HashSet<IActionSpot>();
                spotsByY.Add(y, spots);
            }

            spots.Add(spot);
        }

        public void UnRegisterActionSpot(IActionSpot spot)
        {
            // The indexers throw KeyNotFoundException if no spot was ever registered at that X or
            // Y. Empty sets and inner dictionaries are left in the index.
            _actionSpotsByXByY[spot.Cell.X][spot.Cell.Y].Remove(spot);
        }

        /// <summary>
        /// Duplicates are allowed, and each registration is invoked once per notification.
        /// </summary>
        private List<Action> _changeActions = new List<Action>();

        public void RegisterForPathNetworkChanges(Action callback)
        {
            _changeActions.Add(callback);
        }

        public void UnregisterForPathNetworkChanges(Action callback)
        {
            // List.Remove drops only the first matching registration.
            _changeActions.Remove(callback);
        }

        /// <summary>
        /// Notifications before initialization are discarded, not queued; OnCompleteParkHandled
        /// sends one once the park is ready.
        /// </summary>
        public void NotifyOfPathNetworkChange()
        {
            if (_parkInitialized)
            {
                // A callback that registers or unregisters during this loop changes the list being
                // enumerated and causes an InvalidOperationException.
                foreach (var action in _changeActions)
                {
                    action.Invoke();
                }
            }
        }

        private List<MessageSubscriptionToken> _tokens = new List<MessageSubscriptionToken>();
        /// <summary>
        /// Registers a subscribtion token for cleanup on deactivation
        /// </summary>
        /// <param name="token">The message subscription token</param>
        protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
        {
            if (_tokens == null)
                _tokens = new List<MessageSubscriptionToken>();

            _tokens.Add(token);
        }

        /// <summary>
        /// Unsubscribes every collected token. The token list and the initialized flag are left as
        /// they are.
        /// </summary>
        public void DeInitialize()
        {
            if (_tokens != null)
            {
                foreach (MessageSubscriptionToken token in _tokens)
                {
                    _bus.Unsubscribe(token);
                }
            }
        }
    }
}
