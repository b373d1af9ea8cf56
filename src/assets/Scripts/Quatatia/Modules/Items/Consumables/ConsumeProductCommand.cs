/*
 * Command that runs every effect of a consumed product's template and sends the product id
 * together with each effect's parameters. ExecuteCommand collects the parameters after each effect
 * runs, and AddTransferData sends that collection, so the data is filled only after execution.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Consumables
{
    public class ConsumeProductCommand : AbstractCommand
    {
        List<Dictionary<string, object>> _actionParams;
        IUserProduct _item;

        public ConsumeProductCommand(IUserProduct item)
        {
            _item = item;
            _actionParams = new List<Dictionary<string, object>>();
        }

        public override string CommandName
        {
            get { return "consumeProduct"; }
        }

        protected override void ExecuteCommand()
        {
            // One dictionary is shared by all effects of this execution, in list order.
            Dictionary<GlobalActionParam, object> parameters = new Dictionary<GlobalActionParam, object>();
            IConsumable consumable = _item.ProductTemplate.GetExtensionData<IConsumable>();
            foreach (IAction action in consumable.Effects)
            {
                action.Execute(parameters);
                // Params are taken after the effect executed, so they reflect the state that
                // effect produced.
                _actionParams.Add(action.GetParams());
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("product_id", _item.ProductId);
            data.Add("action_params", _actionParams);
        }
    }
}
