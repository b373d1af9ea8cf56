/*
 * Stroll behaviour that sends a visitor with a pending purchase to a store. It acts only when the
 * job queue is empty, the visitor is in the park and a current purchase exists. The first such
 * call looks for the reachable store spot with the shortest queue and enqueues a WaitInQueueJob.
 * If no spot is found, the visitor strolls instead and the purchase is expired. Any other call
 * resets the stroll timer, so the next chance searches again.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Visitors.Movement;
using GalsaNia.Quatatia.Park.Buildings.Stores;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Visitors.Purchase
{
    public class PurchaseBehaviour : StrollBehaviour
    {
        IMessageBus _bus;
        VisitorPurchaseModule _visitor;
        float _strollTime;

        public PurchaseBehaviour(VisitorPurchaseModule visitor, IMessageBus bus, PathManager pathManager) :base(pathManager)
        {
            _visitor = visitor;
            _bus = bus;
        }

        public override void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            if(AnimationJobs.Count == 0 && _visitor.Owner.Spatial.Cell.InPark() && _visitor.GetCurrentPurchase() != null) {
                IBehaviourJob job = null;
                // Only the first eligible call searches. Once _strollTime is non-zero, each call
                // strolls and expires the purchase until the timer is reset.
                if (_strollTime == 0)
                {
                    job = FindStore(Owner);
                }

                if (job != null) {
                    AnimationJobs.Enqueue(job);
                    _strollTime += dtime;
                } else {
                    base.FillQueue(AnimationJobs, Owner, dtime, ctrl);
                    _strollTime += dtime;
                    _visitor.ExpirePurchase();
                }
            } else {
                _strollTime = 0;
            }
        }

        protected override void OnCellReached()
        {
            base.OnCellReached();
        }

        private IBehaviourJob FindStore(GameEntity Owner)
        {
            var navRect = _pathManager.GetNavRectContainingCell(Owner.Spatial.Cell);
            if (navRect != null) {
                PathFinder finder = new PathFinder();
                // Collects the StoreActionSpots found from the current rectangle, with a limit of
                // 8 passed to the finder.
                IEnumerable<StoreActionSpot> spots = finder.FindAllActionSpots<StoreActionSpot>(navRect, 8, Owner);
                // The spot with the shortest queue wins. If that spot is occupied, the search
                // returns null rather than trying the next spot.
                StoreActionSpot spot = spots.OrderBy(e => e.QueueLength).FirstOrDefault();
                if (spot != null && spot.Occupied == false) {
                    return new WaitInQueueJob(spot, Owner);
                }
            }
            return null;
        }
    }
}
