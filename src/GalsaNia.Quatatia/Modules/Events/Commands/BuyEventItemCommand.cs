/*
 * Buys an event reward. The base purchase runs first; then each action attached to the reward is
 * executed with one shared parameter dictionary that starts empty, and the reward's purchase count
 * in the event shop grows by the bought amount. The parameters each action reports are collected,
 * in order, for the transfer data.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop.Commands;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Events.Commands
{
    public class BuyEventRewardCommand : BuyItemCommand
    {
        VOEventRewardTemplate _reward;
        List<Dictionary<string, object>> _actionParams;

		public BuyEventRewardCommand (VOEventRewardTemplate reward, uint amount, IBasePrice modifiedPrice = null) : base(reward, amount, modifiedPrice)
		{
            _reward = reward;
		}

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            var globalActionParams = new Dictionary<GlobalActionParam, object>();

            // fire all triggers associated with this reward
            _actionParams = new List<Dictionary<string, object>>();
            // The loop casts every action to IVisualizableAction, so each action must implement
            // it.
            foreach (IVisualizableAction action in _reward.Actions)
            {
                action.Execute(globalActionParams);
                _actionParams.Add(action.GetParams());                
            }
            
            // First throws if no event shop entry has this reward's id.
            var eventReward = ServiceLocator.Instance.GetService<IEventManager>().EventShop.First(e => e.RewardId == _reward.Id);
            eventReward.BuyAmount += _amount;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            // _actionParams is set only by ExecuteCommand, so it is null if that has not run.
            data.Add("action_params", _actionParams);
        }
	}
}
