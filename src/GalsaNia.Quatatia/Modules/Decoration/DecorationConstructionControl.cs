/*
 * Construction control for decorations. On placement it runs CreateDecorationCommand with this
 * control's product and user product, so the placed entity must carry a DecorationDataProvider.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Construction.Input;

namespace GalsaNia.Quatatia.Modules.Decoration
{
    public class DecorationConstructionControl : EntityConstructionControl
    {
        public DecorationConstructionControl(IProductTemplate product, bool buyItem, IUserProduct info = null)
            : base(product, buyItem, info, true)
        {
        }

        public override void Construct(GameEntity entity)
        {
            var cmd = new CreateDecorationCommand(Product, entity.GetModule<DecorationDataProvider>(), _userProduct);
            cmd.Execute();
        }
    }
}
