/*
 * Command named "updateLoginReward". It sends no extra transfer data and does no local work when
 * executed.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.LoginReward {
    public class UpdateLoginRewardCommand : AbstractCommand {
        public override string CommandName => "updateLoginReward";

        protected override void AddTransferData(Dictionary<string, object> data) {
        }

        protected override void ExecuteCommand() {
        }
    }
}
