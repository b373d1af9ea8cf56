/*
 * Places an enclosure taken from the inventory. Build statistics are counted when the stored
 * product carries XP. The shared create logic runs next. Then the enclosure's layout is restored
 * from the product's stored info, so a stored enclosure comes back with its cells and extensions.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park.Commands;

namespace GalsaNia.Quatatia.Modules.Enclosures.Commands
{
    public class CreateEnclosureCommand : CreateEntityFromInventoryCommand
    {
        private EnclosureDataProvider _enclosure;
        public CreateEnclosureCommand(IProductTemplate product, EnclosureDataProvider enclosure, IUserProduct userProduct) : base(product, enclosure, userProduct)
        {
            _enclosure = enclosure;
        }

        protected override void ExecuteCommand()
        {
            // Statistics are counted only for products that still give XP. Example: an enclosure
            // type that lowercases to "x" increments "enclosure_type_x_built" and
            // "enclosure_built" by 1.
            if (_userProduct.XpCount > 0)
            {
                _statistics.IncrementStat("enclosure_type_" + _enclosure.Template.Type.ToString().ToLower() + "_built", 1);
                _statistics.IncrementStat("enclosure_built", 1);
            }

            base.ExecuteCommand();

            // The cast throws if Info holds another info type. A null info skips the layout
            // restore.
            var info = (Items.Products.UserProductInfo.EnclosureUserProductInfo)_userProduct.Info;
            if (info != null)
            {
                if (info.Completed)
                {
                    // A completed enclosure gets no pending completion time.
                    _enclosure.Data.CompletionTime = null;
                }

                _enclosure.Data.Cells = info.Cells;
                // Cells are assigned first, then deserialized, so the runtime cell set matches the
                // stored one.
                _enclosure.DeserializeCurrentCells();
                // Extensions and space are copied only when extensions were stored. Otherwise the
                // values set by the base creation stay.
                if (info.Extensions > 0)
                {
                    _enclosure.Data.Extensions = info.Extensions;
                    _enclosure.Data.Space = info.Space;
                }
            }
        }
    }
}
