/*
 * Action spot beside a waste bin, used by two kinds of agents. Visitors carrying waste may use it
 * while the bin has space; their give animation ends in AddWaste, which puts one unit in the bin
 * and makes the visitor happy, or unhappy if the bin filled up in the meantime. A garbageman may
 * use it when no employee holds the spot and the bin is exactly at its cap; the bin animation ends
 * in CollectWaste, which empties the bin through EmployeeCollectWasteBinCommand and frees the
 * spot.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Visitors.Mood;
using GalsaNia.Quatatia.Modules.Waste.Commands;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Waste.Entities
{
    public class WasteBinActionSpot : AbstractActionSpot
    {
        private WasteBinModule _wasteBin;
        private VOEmployee _employee;

        public WasteBinActionSpot (Cell cell, WasteBinModule wasteBin, Vector3 ownerPos) : base (cell)
        {
            _wasteBin = wasteBin;
            OwnerPos = ownerPos;
        }

        public override bool MayInteract(GameEntity entity)
        {
            VisitorWasteModule waste = entity.GetModule<VisitorWasteModule>();
            if (waste != null && waste.HasWaste() && _wasteBin.HasSpace)
            {
                return true;
            }

            // The cap is read from the bin owner's building template; with a cap of 10, a
            // garbageman is accepted only at exactly 10 units.
            if (_employee == null && entity.HasModule<EmployeeDataProvider>() && entity.GetModule<EmployeeDataProvider>().Template.EmployeeType == EmployeeType.Garbageman && _wasteBin.CurrentWaste == _wasteBin.Owner.GetModule<BuildingDataProvider>().Template.WasteCap)
            {
                return true;
            }

            return false;
        }

        public override void ExecuteAction(GameEntity entity, Action onDone = null)
        {
            // The two branches are checked independently; this visitor job does not call onDone
            // when it ends.
            if (entity.HasModule<VisitorWasteModule>() && _wasteBin.HasSpace)
            {
                entity.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob("default_give", () => { AddWaste(entity); }), false);
            }

            // Here a non-empty bin is enough, a looser test than MayInteract's exact-cap check.
            if (_employee == null && entity.HasModule<EmployeeDataProvider>() && _wasteBin.CurrentWaste > 0)
            {
                _employee = entity.GetModule<EmployeeDataProvider>().Data;
                entity.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob("default_binTrash", () => { CollectWaste(); if (onDone != null) onDone(); }), false);
            }
        }

        private void CollectWaste()
        {
            // Rechecked when the animation ends, because the bin may have been emptied or lost its
            // owner in between.
            if (_wasteBin != null && _wasteBin.CurrentWaste > 0 && _wasteBin.Owner != null)
            {
                EmployeeCollectWasteBinCommand command = new EmployeeCollectWasteBinCommand(_wasteBin, _employee);
                command.Execute();
            }

            _employee = null;
        }

        private void AddWaste(GameEntity entity)
        {
            VisitorMoodModule mood = entity.GetModule<VisitorMoodModule>();
            // Space is checked again because other visitors may have filled the bin while this
            // one's animation ran.
            if (_wasteBin.HasSpace && _wasteBin.Owner != null)
            {
                AddWasteToBinCommand command = new AddWasteToBinCommand(_wasteBin, entity.GetModule<VisitorWasteModule>());
                command.Execute();

                if (mood != null)
                {
                    mood.ChangeMood( MoodType.Happy, MoodReason.Waste);
                }
            }
            else
            {
                if (mood != null)
                {
                    mood.ChangeMood( MoodType.Unhappy, MoodReason.Waste);
                }
            }
        }
    }
}
