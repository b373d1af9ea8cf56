/*
 * Command run when a decoration is placed from inventory. It updates build statistics and seeds
 * the event currency drop timer and the plant water timer on the decoration's data. It then defers
 * to the base entity-creation command.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Core.Service;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Decoration
{
    public class CreateDecorationCommand : CreateEntityFromInventoryCommand
    {
        private DecorationDataProvider _decoration;

        public CreateDecorationCommand(IProductTemplate product, DecorationDataProvider decoration, IUserProduct userProduct)
            : base(product, decoration, userProduct)
        {
            _decoration = decoration;
        }

        protected override void ExecuteCommand()
        {
            // Build statistics count only when the user product carries XP. For example, a subtype
            // Tree increments decoration_tree_built and decoration_built.
            if (_userProduct.XpCount > 0)
            {
                _statistics.IncrementStat("decoration_" + _decoration.Template.SubType.ToString().ToLower() + "_built");
                _statistics.IncrementStat("decoration_built");
            }

            // The drop timer is set only when the decoration's event is among the currently active
            // events.
            if (_decoration.Template.EventInfo != null && ServiceLocator.Instance.GetService<IEventManager>().CurrentEvents.Any(
                 (e) =>
                 {
                     return e.Active && e.EventId == _decoration.Template.EventInfo.EventId;
                 }))
            {
                var decorationProductInfo = _userProduct.Info as DecorationUserProductInfo;
                if (decorationProductInfo == null || !decorationProductInfo.Empty)
                {
                    // Products with XP can drop currency immediately. Those without XP wait the
                    // template's DropDuration. A DecorationUserProductInfo marked Empty skips the
                    // timer entirely.
                    _decoration.Data.EventCurrencyDropTime = _userProduct.XpCount <= 0
                        ? EpochTime.FromDelta(_decoration.Template.EventInfo.DropDuration)
                        : EpochTime.NOW();
                }
            }

            if (_decoration.Template.Type == DecorationType.PLANT)
            {
                // A newly placed plant counts as watered for WaterDuration, and employees may not
                // water it until then.
                _decoration.Data.WaterTime = EpochTime.FromDelta(_decoration.Template.WaterDuration);
            }
            base.ExecuteCommand();
        }
    }
}
