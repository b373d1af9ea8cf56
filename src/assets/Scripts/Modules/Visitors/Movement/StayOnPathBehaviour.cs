/*
 * Agent behaviour that keeps a visitor on the path network but never queues jobs itself. When the
 * visitor's cell lies outside every navigation rectangle, it teleports the visitor to a random
 * cell of the first park rectangle. If the park has no rectangle, it hides the visitor's model
 * instead.
 */
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Core.Game.Entities;
using System.Collections.Generic;
using System;
using System.Linq;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class StayOnPathBehaviour : IAgentBehaviour
    {
        PathManager _pathManager;
        bool _cancelJobOnReset;
        /// <summary>
        /// This generator is static, so all instances share it.
        /// </summary>
        static Random _rand = new Random();

        public StayOnPathBehaviour(PathManager pathManager, bool cancelJobOnReset = false)
        {
            _pathManager = pathManager;
            _cancelJobOnReset = cancelJobOnReset;
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            var currentNavRect = _pathManager.GetNavRectContainingCell(Owner.Spatial.Cell);
            if(currentNavRect == null) {
                var firstNavRect = _pathManager.GetNavRectsInPark(true).FirstOrDefault();
                if(firstNavRect != null) {
                    //Teleport
                    (Owner.Renderer as MeshRenderModule).PrefabInstance.gameObject.SetActive(true);
                    Owner.CurrentState = GameEntityState.Created;
                    // Random.Next excludes its upper bound, so X2 and Y2 are never picked. For
                    // example, X 4 and X2 7 give an x of 4, 5 or 6.
                    var newCell = Cell.GetCell(_rand.Next(firstNavRect.Area.X, firstNavRect.Area.X2), _rand.Next(firstNavRect.Area.Y, firstNavRect.Area.Y2), 0);
                    Owner.Spatial.MoveTo(newCell);
                    // The transform is moved as well, so the visible model matches the new cell
                    // straight away.
                    ctrl.AAC.transform.position = newCell.ToWorldPos();
                    Owner.CurrentState = GameEntityState.Initialized;
                    // When this was enabled at construction, the running job is cancelled after
                    // the teleport.
                    if (_cancelJobOnReset) {
                        Owner.GetModule<AgentModule>().CancelCurrentJob();
                    }
                } else {
                    (Owner.Renderer as MeshRenderModule).PrefabInstance.gameObject.SetActive(false);
                }
            }
        }

        public void ResetTime()
        {
        }
    }
}
