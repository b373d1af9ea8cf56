/*
 * Action spot at a decoration where an employee can water it and other entities react to its
 * watered state. MayInteract admits any non-employee. It admits an employee only while no employee
 * holds the spot and the water timer has run out. For an employee, ExecuteAction claims the spot
 * and queues three jobs: a watering animation, a 2.5-second wait that waters and calls onDone, and
 * a return to the default state. Other entities play a happy or angry animation and shift their
 * mood according to the water timer.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Visitors.Mood;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Decoration.ActionSpots
{
    public class DecorationActionSpot : AbstractActionSpot
    {
        private DecorationDataProvider _deco;
        /// <summary>
        /// The employee currently watering. While it is set, other employees are refused until
        /// WaterPlants clears it.
        /// </summary>
        private VOEmployee _employee;

        public DecorationActionSpot(Cell cell, DecorationDataProvider decoration, Vector3 ownerPos) : base(cell)
        {
            _deco = decoration;
            OwnerPos = ownerPos;
        }

        public override bool MayInteract(GameEntity entity)
        {
            if (!entity.HasModule<EmployeeDataProvider>())
            {
                return true;
            }

            // Non-plant decorations have no WaterTime, because CreateDecorationCommand sets it
            // only for plants, so employees are refused there.
            if (_employee == null && entity.HasModule<EmployeeDataProvider>())
            {
                // Only modify the plant if it's not already watered
                if (_deco.Data.WaterTime != null && _deco.Data.WaterTime.GetRemainingSeconds() <= 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override void ExecuteAction(GameEntity entity, Action onDone = null)
        {
            if (entity.HasModule<EmployeeDataProvider>() && _employee == null)
            {
                // Claimed before the jobs run, so MayInteract rejects other employees during the
                // wait.
                _employee = entity.GetModule<EmployeeDataProvider>().Data;
                var agentMod = entity.GetModule<AgentModule>();

                agentMod.AddBehaviourJob(new ChangeVisualStateJob("watering"));

                // Queued between the two visual-state changes, so watering and onDone come after
                // 2.5 seconds of the watering state.
                agentMod.AddBehaviourJob(new WaitForSecondsJob(2.5f, () =>
                {
                    WaterPlants();
                    if (onDone != null)
                        onDone();
                }));

                agentMod.AddBehaviourJob(new ChangeVisualStateJob("default"));
                return;
            }
            else
            {
                var visitorMood = entity.GetModule<VisitorMoodModule>();
                // Entities that are not watering are pleased when WaterTime is null or still has
                // time left. For example, 30 seconds remaining plays default_happy, while 0 plays
                // default_angry. visitorMood may be null.
                if (_deco.Data.WaterTime == null || _deco.Data.WaterTime.GetRemainingSeconds() > 0)
                {
                    entity.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob("default_happy", onDone));
                    if(visitorMood != null)
                        visitorMood.ChangeMood(MoodType.Happy, MoodReason.Decoration);
                }
                else
                {
                    entity.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob("default_angry", onDone));
                    if(visitorMood != null)
                        visitorMood.ChangeMood(MoodType.Unhappy, MoodReason.Decoration);
                }
            }
        }

        /// <summary>
        /// The timer is rechecked because 2.5 seconds pass between MayInteract and this call. The
        /// spot is released even when no command runs.
        /// </summary>
        private void WaterPlants()
        {
            if (_deco != null)
            {
                // Only modify the plant if it's not already watered
                if (_deco.Data.WaterTime != null && _deco.Data.WaterTime.GetRemainingSeconds() <= 0)
                {
                    var cmd = new EmployeeWaterPlantCommand(_deco, _employee);
                    cmd.Execute();
                }
            }
            _employee = null;
        }
    }
}
