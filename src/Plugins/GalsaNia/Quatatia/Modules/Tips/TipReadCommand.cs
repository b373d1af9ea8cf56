/*
 * Marks a tip as read. ExecuteCommand adds the tip's id to the manager's KnownTips, and
 * AddTransferData puts the same id into the command data under "id". TipManager.TipRead creates
 * and runs the command only for tips not yet known.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Tips
{
    public class TipReadCommand : AbstractCommand
    {
        private ITip _tip;
        private ITipManager _manager;

        public override string CommandName
        {
            get { return "setTipRead"; }
        }

        public TipReadCommand(ITip tip, ITipManager tipManager)
        {
            _tip = tip;
            _manager = tipManager;
        }

        protected override void ExecuteCommand()
        {
            _manager.KnownTips.Add((string)_tip.Id);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("id", _tip.Id);
        }
    }
}
