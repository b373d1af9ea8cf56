/*
 * Agent behaviour that sends a gardener to water decoration. Like waste collection, it caches the
 * owner's team, stops when the contract has no seconds left, and queues at most one path-following
 * job per call. Unlike it, the team is checked before the navigation rect is looked up. The target
 * is a position within range of a decoration action spot rather than the spot itself.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Decoration.ActionSpots;
using GalsaNia.Quatatia.Modules.Employees.Modules;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using UnityEngine;
using Random = UnityEngine.Random;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Employees.Movement
{
    public class WaterPlantsBehaviour : IAgentBehaviour
    {
        #region Implementation of IAgentBehaviour

        public WaterPlantsBehaviour(PathManager pathManager)
        {
            _pathManager = pathManager;
        }

        public void FillQueue(System.Collections.Generic.Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IAgentController ctrl)
        {
            _owner = Owner;
            // The team lookup is cached once found and repeated on later calls while it stays
            // null.
            if(_employeeTeam == null)
            {
                _employeeTeam = ServiceLocator.Instance.GetService<IEmployeeManager>().EmployeeTeams.FirstOrDefault(each => each.Id == _owner.GetModule<EmployeeDataProvider>().Data.EmployeeTeamId);
            }

            if(_employeeTeam == null)
            {
                return;
            }
            NavRect r = _pathManager.GetNavRectContainingCell(Owner.Spatial.Cell);
            if (r != null)
            {
                // Zero or negative remaining contract seconds stops all new work.
                if(_employeeTeam.ContractTime.GetRemainingSeconds() <= 0)
                {
                    return;
                }

                IBehaviourJob job = null;
                job = FindPlantToWater(r);
                if (job != null)
                {
                    AnimationJobs.Enqueue(job);
                }
            }
        }

        private IBehaviourJob FindPlantToWater(NavRect r)
        {
            PathFinder pathFinder = new PathFinder();
            IActionSpot findSpot;
            // The found spot comes back through the out parameter, and the path is kept in the
            // path finder for GetPath below.
            Vector3 position = pathFinder.FindPositionInActionSpotRange<DecorationActionSpot>(r, 6, _owner, out findSpot);
            // Vector3.zero is taken as no position found.
            if (position != Vector3.zero)
            {
                return new Agents.Jobs.FollowPathJob(
                    position,
                    pathFinder.GetPath(),
                    delegate
                    {
                        // The action runs on the path finder's ActionSpot, while the job's last
                        // argument uses findSpot.OwnerPos without the y reset used for waste.
                        pathFinder.ActionSpot.ExecuteAction(_owner, null);
                    },
                    findSpot.OwnerPos);
            }
            return null;
        }

        public void ResetTime()
        {
        }

        #endregion


        #region Private

        private PathManager _pathManager;
        private GameEntity _owner;
        private VOEmployeeTeam _employeeTeam;

        #endregion
    }
}
