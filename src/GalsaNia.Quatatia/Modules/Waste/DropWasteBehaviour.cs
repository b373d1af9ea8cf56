/*
 * Drives a visitor who carries waste inside the park. Each FillQueue call with an empty job queue
 * looks for a free waste bin near the visitor's nav rect and queues a walk to it. If no bin is
 * found, the behaviour adds the frame's time to _searchTime and strolls. Once MAX_SEARCH_TIME is
 * reached, the waste is dropped on the path instead. _searchTime carries over between calls and is
 * reset on every outcome.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Waste
{
    /// <summary>
    /// A visitor carrying waste walks to a free waste bin nearby; when none is found while strolling
    /// for a while, the waste is dropped on the path.
    /// </summary>
    public class DropWasteBehaviour : StrollBehaviour
    {
        /// <summary>
        /// Compared with the summed dtime values.
        /// </summary>
        private const float MAX_SEARCH_TIME = 30f;
        /// <summary>
        /// Passed to FindAllActionSpots as the search range around the visitor's nav rect.
        /// </summary>
        private const int SEARCH_DISTANCE = 8;

        private readonly VisitorWasteModule _visitor;
        private readonly IMessageBus _bus;
        private float _searchTime;

        public DropWasteBehaviour(VisitorWasteModule visitor, IMessageBus bus, PathManager pathManager) : base(pathManager)
        {
            _visitor = visitor;
            _bus = bus;
        }

        public override void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            if (AnimationJobs.Count != 0 || !_visitor.HasWaste() || !Owner.Spatial.Cell.InPark())
            {
                // The timer resets only when the waste is gone, so a busy queue or a cell outside
                // the park keeps the time gathered so far.
                if (!_visitor.HasWaste())
                {
                    _searchTime = 0;
                }
                return;
            }

            var job = FindBin(Owner);
            if (job != null)
            {
                AnimationJobs.Enqueue(job);
                _searchTime = 0;
                return;
            }

            _searchTime += dtime;
            // For example, with a dtime of 0.5 and no bin found, the 60th call reaches 30 and
            // drops the waste.
            if (_searchTime >= MAX_SEARCH_TIME)
            {
                _searchTime = 0;
                _visitor.DropWasteOnPath();
                return;
            }
            // Strolls while no bin has been found.
            base.FillQueue(AnimationJobs, Owner, dtime, ctrl);
        }

        private IBehaviourJob FindBin(GameEntity owner)
        {
            var navRect = _pathManager.GetNavRectContainingCell(owner.Spatial.Cell);
            if (navRect == null)
            {
                // A visitor not on any nav rect finds no bin.
                return null;
            }
            var finder = new PathFinder();
            var spot = finder.FindAllActionSpots<WasteBinActionSpot>(navRect, SEARCH_DISTANCE, owner)
                .FirstOrDefault(each => !each.Occupied && each.MayInteract(owner));
            if (spot == null)
            {
                return null;
            }
            // The spot is occupied before walking, so other visitors skip it in their own
            // searches.
            spot.Occupy();
            // The target is the spot's WorldPos moved by 0.5 on x and z, and the bin's action runs
            // for the visitor on arrival.
            return new MoveToJob(spot.WorldPos + new Vector3(0.5f, 0f, 0.5f), MoveSpeed.Walk,
                () => { spot.ExecuteAction(owner, null); }, spot.OwnerPos);
        }
    }
}
