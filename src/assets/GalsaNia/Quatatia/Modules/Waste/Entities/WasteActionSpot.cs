/*
 * Lets a garbageman employee walk up to a waste piece and clear it, one employee at a time.
 * ExecuteAction records the employee and queues a collect animation. When the animation ends, it
 * runs CollectWaste, which executes EmployeeCollectWasteCommand, and then the caller's onDone.
 * CollectWaste also frees the spot again.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Waste.Commands;
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Waste.Entities
{
    public class WasteActionSpot : AbstractActionSpot
    {
        private WasteDataProvider _dataProvider;
        private IWasteManager _wasteManager;
        /// <summary>
        /// Non-null while an employee holds the spot; MayInteract refuses everyone until
        /// CollectWaste clears it.
        /// </summary>
        private VOEmployee _employee;

        public WasteActionSpot (Cell cell, WasteDataProvider dataProvider, Vector3 ownerPos) : base (cell)
        {
            _dataProvider = dataProvider;
            OwnerPos = ownerPos;
            _wasteManager = ServiceLocator.Instance.GetService<IWasteManager>();
        }

        public override bool MayInteract(GameEntity entity)
        {
            // Only an entity whose employee template is a Garbageman qualifies, and only while the
            // spot is free.
            return _employee == null && entity.HasModule<EmployeeDataProvider>() && entity.GetModule<EmployeeDataProvider>().Template.EmployeeType == EmployeeType.Garbageman;
        }

        public override void ExecuteAction(GameEntity entity, Action onDone = null)
        {
            if (_employee == null)
            {
                _employee = entity.GetModule<EmployeeDataProvider>().Data;
                entity.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob("default_collectTrash", () => { CollectWaste(); if (onDone != null) onDone(); }), false);
            }
        }

        private void CollectWaste()
        {
            // The waste may have been removed while the animation played, so the command only runs
            // while the provider and its owner are still set.
            if (_dataProvider != null && _dataProvider.Owner != null)
            {
                EmployeeCollectWasteCommand command = new EmployeeCollectWasteCommand(_dataProvider, _employee, _wasteManager);
                command.Execute();
            }

            // Cleared in every case so that the spot can be claimed again.
            _employee = null;
        }
    }
}
