/*
 * Gives consumable product templates their effect list and consumes user products by running those
 * effects through a command. The constructor registers this object with the product manager as a
 * template extender, so GetExtensionData is called while templates are parsed. Consume checks
 * every effect first and only then executes the command.
 */
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Consumables
{
    public class ConsumablesManager : IConsumablesManager, IProductTemplateExtender
    {
        IDialogueManager _dialogueManager;

        public ConsumablesManager(IProductManager productManager, IDialogueManager dialogueManager) {
            _dialogueManager = dialogueManager;
            productManager.RegisterProductInfoHandler(this);
        }

        public void Consume(IUserProduct item)
        {
            IConsumable consumable = item.ProductTemplate.GetExtensionData<IConsumable>();
            string reason;
            // When an effect refuses, consumption is skipped silently and the reason is discarded.
            if (!consumable.MayConsume(out reason))
            {
                return;
            }
            ConsumeProductCommand command = new ConsumeProductCommand(item);
            command.Execute();
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, IProductTemplate template) {
            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, JToken data) {
            return null;
        }

        /// <summary>
        /// Only templates in the consumable category get an extension; the consumable_effects JSON
        /// is re-serialised compactly and deserialised as a list of actions.
        /// </summary>
        public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data) {
            if (template.Categories.Contains(ProductCategory.consumable)) {
                VOConsumable vo = new VOConsumable();
                vo.Effects = Core.WebServices.RemoteServices.Converter.DeserializeObject<List<IAction>>(data["consumable_effects"].ToString(Newtonsoft.Json.Formatting.None));
                return vo;
            }
            return null;
        }

        /// <summary>
        /// Amount changes are ignored; the other user-product hooks likewise return null.
        /// </summary>
        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount) {
            return;
        }
    }
}
