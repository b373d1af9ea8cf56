using System.Linq;
using UnityEngine;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    /// <summary>
    /// Queue slots line up behind the spot along Vector3.back, 1.25 units apart, and only the
    /// visitor at the front may act.
    /// </summary>
    public class OrderedQueuedActionSpot : QueuedActionSpot
    {
        /// <summary>
        /// Gets the position in queue for the last added visitor.
        /// </summary>
        /// <value>The position in queue.</value>
        public override Vector3 PosInQueue
        {
            get
            {
                // This is the slot for the next arrival; with 3 visitors queued, it is 3.75 units
                // behind the spot.
                return transform.position + Vector3.back * 1.25f * _visitorQueue.Count;
            }
        }

        /// <summary>
        /// Checks if the given visitor can execute his ActionSpot.
        /// </summary>
        /// <returns><c>true</c>, if the visitor can execute the action, <c>false</c> otherwise.</returns>
        /// <param name="visitor">Visitor.</param>
        public override bool CanExecuteAction(GameEntity visitor)
        {
            // Drops at most one disposed visitor per call.
            if (_visitorQueue.Count > 0 && _visitorQueue.Peek().Disposed)
            {
                _visitorQueue.Dequeue();
            }
            return _visitorQueue.Count > 0 && _visitorQueue.Peek().Equals(visitor);
        }

        /// <summary>
        /// Gets the new position in queue for the given visitor.
        /// </summary>
        /// <returns>The position in queue.</returns>
        /// <param name="visitor">Visitor.</param>
        public override Vector3 NewPosInQueue(GameEntity visitor)
        {
            // A visitor not in the queue gets index -1, which is 1.25 units in front of the spot.
            return transform.position + Vector3.back * 1.25f * System.Array.IndexOf(_visitorQueue.ToArray(), visitor);
        }
    }
}
