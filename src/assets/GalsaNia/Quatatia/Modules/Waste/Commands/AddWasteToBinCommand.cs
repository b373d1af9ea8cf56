/*
 * Moves one unit of waste from a visitor into a bin. ExecuteCommand raises the bin's count by one
 * and tells the visitor's waste module that it has dropped its waste; only the bin id is sent as
 * transfer data.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Waste.Commands
{
    public class AddWasteToBinCommand : AbstractCommand
    {
        private WasteBinModule _wasteBin;
        private VisitorWasteModule _wasteProvider;

        public AddWasteToBinCommand(WasteBinModule wasteBin, VisitorWasteModule wasteProvider)
        {
            _wasteBin = wasteBin;
            _wasteProvider = wasteProvider;
        }

        public override string CommandName
        {
            get { return "addWasteToBin"; }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _wasteBin.Id);
        }

        protected override void ExecuteCommand()
        {
            // This goes through the CurrentWaste setter, so reaching the cap here shows the bin's
            // full pin.
            _wasteBin.CurrentWaste += 1;
            _wasteProvider.WasteDropped();
        }
    }
}
