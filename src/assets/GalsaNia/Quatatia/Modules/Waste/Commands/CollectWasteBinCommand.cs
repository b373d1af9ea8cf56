/*
 * Empties a waste bin for the player and pays XP for each unit it held. The XP is the configured
 * per-waste value times the bin's count and is granted at the bin's cell; the count is added to
 * the waste_collected statistic before the bin is reset to zero.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Waste.Commands
{
    public class CollectWasteBinCommand : AbstractCommand
    {
        private WasteBinModule _wasteBin;
        /// <summary>
        /// Stays zero until ExecuteCommand runs, so granted_xp only carries the real amount once
        /// execution has happened.
        /// </summary>
        private int _xpGain;

        public CollectWasteBinCommand (WasteBinModule wasteBin)
        {
            _wasteBin = wasteBin;
        }

        public override string CommandName { get { return "collectWasteBin"; } }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _wasteBin.Id);
            data.Add("granted_xp", _xpGain);
        }

        protected override void ExecuteCommand()
        {
            // For example, a per-waste value of 5 and a bin holding 4 gives 20 XP; an empty bin
            // gives 0.
            _xpGain = (int)Const.Get("xp_per_collected_waste") * _wasteBin.CurrentWaste;

            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("empty_bin");

            ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(_xpGain, _wasteBin.Owner.Spatial.Cell.ToWorldPos(), true);
            _statistics.IncrementStat("waste_collected", _wasteBin.CurrentWaste);

            // Must come after the XP and statistic lines, which both read the count; the setter
            // also hides the full pin.
            _wasteBin.CurrentWaste = 0;
        }
    }
}
