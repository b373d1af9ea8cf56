/*
 * Command sent as "chooseFriendGift". ExecuteCommand adds one unit of the chosen product to the
 * warehouse. It then publishes a collect effect that moves the product sprite from Vector3.zero to
 * the warehouse drop location. AddTransferData sends the selection id, the chosen product and the
 * new user product's id. Because that id is only known after ExecuteCommand, transfer data can be
 * built only after execution.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.FriendGifts {
    public class ChooseFriendGiftCommand : AbstractCommand {
        
        private VOFriendGiftSelection _selection;

        private string _chosenProduct;
        /// <summary>
        /// Set only by ExecuteCommand. AddTransferData reads its Id and would fail on null if
        /// called first.
        /// </summary>
        private IUserProduct _userProduct;

        public ChooseFriendGiftCommand(VOFriendGiftSelection selection, string chosenProduct) : base () {
            _selection = selection;
            _chosenProduct = chosenProduct;
        }

        public override string CommandName {
            get {
                return "chooseFriendGift";
            }
        }

        protected override void ExecuteCommand() {
            // Adds a quantity of 1; the returned user product is kept for the server payload.
            _userProduct = _productManager.GetWarehouse().AddProduct( _chosenProduct, 1 );

            MoveSpriteVisualEffect collectEffect = new CollectEffect( ProductUtils.GetProductImageSprite( _chosenProduct ), Vector3.zero, MenuButtons.Instance.WAREHOUSE_DROP_LOCATION, 1, true, "DroppedResourceEffect" );

            // The effect is only visual; the warehouse has already been updated above.
            _messageBus.Publish( new Effects.Messages.EffectMessage( this, collectEffect ) );
        }
        
        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data) {
            data.Add("id", _selection.Id);
            data.Add("chosen_product", _chosenProduct);
            data.Add("user_product_id", _userProduct.Id);
        }
    }
}
