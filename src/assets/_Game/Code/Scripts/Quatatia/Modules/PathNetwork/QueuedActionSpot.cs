/*
 * An abstract action spot that keeps a first-in, first-out queue of visitors waiting to use it.
 * Subclasses decide where queued visitors stand and who may act. ExecuteAction wraps the base
 * completion so that, after the caller's callback, the head of the queue is removed. Enqueue
 * ignores visitors already queued, and CancelAllJobs cancels the current job of each live queued
 * visitor and empties the queue.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    using System;
    using System.Collections.Generic;

    public abstract class QueuedActionSpot : WorldActionSpot
    {
        protected Queue<GameEntity> _visitorQueue;

        public abstract Vector3 PosInQueue { get; }

        public abstract bool CanExecuteAction(GameEntity visitor);
        public abstract Vector3 NewPosInQueue(GameEntity visitor);

        public QueuedActionSpot()
        {
            _visitorQueue = new Queue<GameEntity>();
        }

        public int QueueLength { get { return _visitorQueue.Count; } }

        public override void ExecuteAction(GameEntity entity, Action onDone = null)
        {
            // The wrapped callback runs whenever the base calls it: from the animation job, or at
            // once when no animation is set. The caller's onDone is skipped if entity is null, and
            // the head of the queue is removed either way.
            base.ExecuteAction(entity, () =>
            {
                if (onDone != null && entity != null)
                {
                    onDone();
                }
                if (_visitorQueue != null && _visitorQueue.Count > 0)
                { 
                    _visitorQueue.Dequeue();
                }
            });
        }

        public virtual void Enqueue(GameEntity visitor)
        {
            // Contains is a linear scan of the queue.
            if (!_visitorQueue.Contains(visitor))
            {
                _visitorQueue.Enqueue(visitor);
            }
        }

        public bool IsEnqueued(GameEntity visitor)
        {
            return _visitorQueue.Contains(visitor);
        }

        public void CancelAllJobs()
        {
            if (_visitorQueue == null)
            {
                return;
            }

            // Disposed visitors are skipped, but they are still cleared below.
            foreach (var visitor in _visitorQueue)
            {
                if (!visitor.Disposed)
                {
                    visitor.GetModule<AgentModule>().CancelCurrentJob();
                }
            }

            _visitorQueue.Clear();
        }
    }
}
