/*
 * Completes an upgrade: marks it finished, applies its bonuses to the target, raises the
 * per-upgrade and per-type statistics, and publishes UpgradeFinishedMessage. It then plays a sound
 * and shows a firework and a scrolling stage message over the building. It adds no transfer data
 * of its own.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;

namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
    public class FinishUpgradeCommand : AbstractUpgradeCommand
    {
        private Cell _newBuilderPosition;

        public FinishUpgradeCommand(UpgradeModule module, VOUpgrade upgrade) : base(module, upgrade)
        {
        }

        protected override void ExecuteCommand()
        {
            // Finished is set before the message goes out, so listeners already see the upgrade as
            // done.
            _upgrade.Finished = true;

            _module.UpgradeTarget.ApplyBoni(_upgrade);
            // For UpgradeId "u", the statistic "u_upgraded" is raised by one.
            ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(_upgrade.UpgradeId + "_upgraded", 1f);
            _module.UpgradeTarget.IncreaseUpgradeTypeStatistics();

            _messageBus.Publish(new UpgradeFinishedMessage(this, _upgrade));

            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("upgrade");
            FireWork();
        }

        private void FireWork()
        {
            Vector3 sca = new Vector3(1, 1, 1);
            float x,z;
            // The firework is placed at the centre of the occupied cells, at half the building's Z
            // value in height.
            _module.Owner.Spatial.OccupiedCells.CalcBarycenter(out x, out z);
            Vector3 pos = new Vector3(x, _module.Owner.Spatial.Z/2, z);;
            ParticleVisualEffect effect = new ParticleVisualEffect(pos, sca, "3DFirework");
            _messageBus.Publish(new EffectMessage(this, effect));

            // Shows the localised finish text in white at the building's centre cell, with the
            // module's CurrentStage filled in as "stage".
            _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("scrolling_message_upgrade_finished", "stage", _module.CurrentStage.ToString()), Color.white, _module.Owner.Spatial.CenterCell));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
        }

        public override string CommandName
        {
            get { return "finishUpgrade"; }
        }
    }
}
