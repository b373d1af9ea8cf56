/*
 * Agent behaviour that sends a garbage employee to nearby waste. Each FillQueue call finds the
 * navigation rect under the owner, looks up and caches the owner's team, and stops if the team's
 * contract has no time left. It prefers a waste bin action spot and falls back to dropped waste.
 * At most one path-following job is queued per call, and that job carries a delegate that runs the
 * spot's action for the owner.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Employees.Modules;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Random = System.Random;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Employees.Movement
{
    public class CollectWasteBehaviour : IAgentBehaviour
    {
        #region Implementation of IAgentBehaviour

        public CollectWasteBehaviour(PathManager pathManager)
        {
            _pathManager = pathManager;
        }

        public void FillQueue(System.Collections.Generic.Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            // The owner is stored in a field because the find helpers and their delegates read it.
            _owner = Owner;
            NavRect r = _pathManager.GetNavRectContainingCell(Owner.Spatial.Cell);
            // The team lookup is cached once it succeeds. If no team matches, the lookup is
            // repeated on the next call.
            if(_employeeTeam == null)
            {
                _employeeTeam = ServiceLocator.Instance.GetService<IEmployeeManager>().EmployeeTeams.FirstOrDefault(each => each.Id == _owner.GetModule<EmployeeDataProvider>().Data.EmployeeTeamId);
            }

            if(_employeeTeam == null)
            {
                return;
            }

            if(r != null)
            {
                // Zero or negative remaining contract seconds stops all new work.
                if(_employeeTeam.ContractTime.GetRemainingSeconds() <= 0)
                {
                    return;
                }

                IBehaviourJob job = null;
                // Waste bins are tried first; dropped waste is searched only when no bin spot is
                // found.
                job = FindWasteBin(r);
                if(job != null)
                {
                    AnimationJobs.Enqueue(job);
                }
                else
                {
                    job = FindDroppedWaste(r);
                    if(job != null)
                    {
                        AnimationJobs.Enqueue(job);
                    }
                }
            }
        }

        private IBehaviourJob FindDroppedWaste(NavRect r)
        {
            PathFinder pathFinder = new PathFinder();
            IActionSpot actionSpot = pathFinder.FindActionSpot<WasteActionSpot>(r, 6, _owner);
            if (actionSpot != null)
            {
                // Copies the spot's OwnerPos with y set to 0 before handing it to the job.
                Vector3 ownerPos = actionSpot.OwnerPos;
                ownerPos.y = 0;
                return new Agents.Jobs.FollowPathJob(
                    actionSpot.WorldPos,
                    pathFinder.GetPath(),
                    delegate
                    {
                        // The delegate captures this action spot and runs its action for the
                        // stored owner.
                        actionSpot.ExecuteAction(_owner, null);
                    },
                    ownerPos);
            }
            return null;
        }

        /// <summary>
        /// Same search as FindDroppedWaste, but for waste bin action spots.
        /// </summary>
        private IBehaviourJob FindWasteBin(NavRect r)
        {
            PathFinder pathFinder = new PathFinder();
            IActionSpot actionSpot = pathFinder.FindActionSpot<WasteBinActionSpot>(r, 6, _owner);
            if (actionSpot != null)
            {
                Vector3 ownerPos = actionSpot.OwnerPos;
                ownerPos.y = 0;
                return new Agents.Jobs.FollowPathJob(
                    actionSpot.WorldPos,
                    pathFinder.GetPath(),
                    delegate
                    {
                        actionSpot.ExecuteAction(_owner, null);
                    },
                    ownerPos);
            }
            return null;
        }

        public void ResetTime()
        {
        }

        #endregion

        #region Private

        private static Random _rand = new Random();

        private PathManager _pathManager;
        private GameEntity _owner;
        private int _strollTime;
        private VOEmployeeTeam _employeeTeam;
        #endregion
    }
}
