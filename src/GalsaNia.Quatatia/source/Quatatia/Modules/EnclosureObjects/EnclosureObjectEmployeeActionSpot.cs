/*
 * Action spot for employees at enclosure objects. Before running the base action, it moves the
 * employee's animated character to the interaction position and turns it to match the spot's
 * facing.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Employees;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public class EnclosureObjectEmployeeActionSpot : WorldActionSpot
    {
        public EnclosureObjectEmployeeActionSpot()
        {
        }

        public override void ExecuteAction(GameEntity entity, Action onDone = null)
        {
            IAgentController aagController = entity.GetModule<AgentModule>().Controller;
            aagController.AAC.transform.position = CalcInteractionPos(aagController, entity);
            // Looking at a point one unit ahead along the spot's forward makes the agent face the
            // same way as the spot, rather than toward its centre.
            aagController.AAC.transform.LookAt(transform.position + transform.forward);
            base.ExecuteAction(entity, onDone);
        }

        public override bool MayInteract(GameEntity entity)
        {
            // Only entities with an employee data provider may use this spot.
            return base.MayInteract(entity) && entity.HasModule<EmployeeDataProvider>();
        }
    }
}
