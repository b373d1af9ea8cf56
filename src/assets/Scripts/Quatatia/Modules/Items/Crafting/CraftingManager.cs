/*
 * Parses crafting info into product templates and lets the player mill craftables into Dust. It
 * registers itself with the product manager so GetExtensionData runs while templates load.
 * MillCraftable closes the current popup, then asks for confirmation: a yes/no popup for one unit,
 * or a MillCraftableNotification with an amount pager for more. Either path ends in a
 * MillCraftableCommand executed with the chosen amount.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Crafting
{
    public class CraftingManager : IProductTemplateExtender, ICraftingManager
    {
        IBalanceProvider _balance;
        IMessageBus _messageBus;
        IProductManager _products;

        public CraftingManager(IMessageBus messageBus, IProductManager products, IBalanceProvider balance) {
            _messageBus = messageBus;
            _products = products;
            _products.RegisterProductInfoHandler(this);
            _balance = balance;
        }

        public void MillCraftable(CraftableInfo craftable, int amount) {
            _messageBus.Publish(new CloseCurrentPopupMessage(this, false));
            // Exactly one unit gets a simple popup whose displayed gain is one DustGain; any other
            // amount goes to the pager popup.
            if (amount == 1) {
                _messageBus.Publish(
                    (ShowPopupMessage) new ShowTextMessageYesNo(this, Loca.Get("popup_mill_craftable_content"),
                        Loca.Get("popup_mill_craftable_title"),
                        craftable.ProductTemplate.Skin,
                        y => {
                            // The callback mills exactly one unit, the only amount this branch can
                            // reach.
                            MillCraftableCommand command = new MillCraftableCommand(craftable, amount);
                            command.Execute();
                        },
                        new IBasePrice[] {new VOPrice(craftable.DustGain, Currency.Dust)}
                        ));
            }
            else {
                // The amount passed in becomes the pager's maximum, e.g. 4 owned units let the
                // player choose up to 4.
                MillCraftableNotificationData data = new MillCraftableNotificationData {
                    Craftable = craftable,
                    MaxAmount = amount
                };
                NotificationConfig config = new NotificationConfig(typeof(MillCraftableNotification), new NotificationButton[] {
                    new NotificationButton(Loca.Get("alert_button_ok"), OnMillConfirmed, NotificationButtonType.Standard),
                }, data);
                _messageBus.Publish(new ShowPopupMessage(this, config));
            }
        }

        /// <summary>
        /// The amount comes from the popup's pager at confirmation time, not from the amount
        /// originally passed to MillCraftable.
        /// </summary>
        private void OnMillConfirmed(INotification notification) {
            MillCraftableNotification parentNotification = (MillCraftableNotification) notification;
            MillCraftableCommand command = new MillCraftableCommand(parentNotification.Craftable, parentNotification.SelectedAmount);
            command.Execute();
        }

        public IProductTemplateExtension GetExtensionData(IProductTemplate template, Newtonsoft.Json.Linq.JToken data) {
            // Templates without crafting_info get no crafting extension; both values are read as
            // unsigned integers.
            if (data["crafting_info"] != null) {
                CraftableInfo result = new CraftableInfo {
                    RequiredDust = data["crafting_info"]["required_dust"].ToObject<uint>(),
                    DustGain = data["crafting_info"]["dust_gain"].ToObject<uint>()
                };
                return result;
            }
            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, JToken data) {
            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, IProductTemplate template) {
            return null;
        }

        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount) {
            return;
        }
    }
}
