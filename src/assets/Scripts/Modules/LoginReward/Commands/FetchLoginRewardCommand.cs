/*
 * Server command that claims pending login rewards. On execute it runs each reward action with a
 * shared empty context and gathers each action's parameters. These are sent under "action_params",
 * keyed by reward index. It then clears TemplateIds on the passed reward data object, so later
 * reward lookups on that same object find nothing to grant.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Actions;

namespace GalsaNia.Quatatia.Modules.LoginReward {
    public class FetchLoginRewardCommand : AbstractCommand {
        private List<IAction> _rewards;
        private Dictionary<string, object> _actionParams;
        VOLoginRewardData _loginRewardData;

        public FetchLoginRewardCommand(VOLoginRewardData loginRewardData, List<IAction> rewards) {
            this._loginRewardData = loginRewardData;
            this._rewards = rewards;
        }

        public override string CommandName => "fetchLoginReward";

        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("action_params", _actionParams);
        }

        protected override void ExecuteCommand() {

            // One context dictionary is passed to every action in turn.
            var ctx = new Dictionary<GlobalActionParam, object>();
            var actionParams = new Dictionary<string, object>();
            if(_rewards != null) {
                int index = 0;
                foreach(IAction a in _rewards) {
                    a.Execute(ctx);
                    _actionParams = a.GetParams();
                    // For example, three rewards yield keys "0", "1" and "2", each holding that
                    // action's GetParams result.
                    actionParams.Add(index.ToString(), _actionParams);
                    index++;
                }
                // Replaces the last single action's parameters with the indexed map. When there
                // are no rewards, the field is left as it was.
                _actionParams = actionParams;
            }

            this._loginRewardData.TemplateIds = null;
        }
    }
}
