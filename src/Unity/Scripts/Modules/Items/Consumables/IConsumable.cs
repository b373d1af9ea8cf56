using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Consumables
{
    /// <summary>
    /// Represents a consumable item extension
    /// </summary>
    public interface IConsumable : IProductTemplateExtension, IExtensionData
    {
        /// <summary>
        /// All effects of that consumable
        /// </summary>
        List<IAction> Effects { get; }

        /// <summary>
        /// Checks if the consumable may be consumed
        /// </summary>
        /// <param name="reason">The reason, why it may not be consumed</param>
        /// <returns>True, if the consumable may be consumed</returns>
        bool MayConsume(out string reason);
    }
}
