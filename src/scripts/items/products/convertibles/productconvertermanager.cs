/*
 * Entry point for redeeming convertible products. It decides between converting held parts and
 * buying the missing ones. It also parses "convertible_info" template data into
 * ConvertibleProductExtension. ConvertProduct closes the open popup, then branches three ways.
 * With enough parts for one batch, it shows a confirmation. With several batches, it shows an
 * amount picker. In both cases the OK button calls back into OnConvertConfirmed or
 * OnConvertManyConfirmed, which builds a ConvertProductCommand. With too few parts,
 * CompleteConvertible offers a dust purchase first and a premium purchase second. The class keeps
 * no state beyond its injected services.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Crafting;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles.Scripts;
using GalsaNia.Quatatia.Modules.Items.ProductParts.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using System;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
    public class ProductConverterManager : IProductConverterManager, IProductTemplateExtender
    {
        IProductManager _productManager;
        IMessageBus _messageBus;
        IPaymentManager _payment;
        IBalanceProvider _balance;

        public ProductConverterManager(IProductManager productManager, IMessageBus messageBus, IPaymentManager payment, IBalanceProvider balance)
        {
            _productManager = productManager;
            _messageBus = messageBus;
            _payment = payment;
            _balance = balance;
            // The instance registers itself with the product manager in the constructor, using the
            // same manager whose templates its GetExtensionData methods resolve against.
            _productManager.RegisterProductInfoHandler(this);
        }

        public void ConvertProduct(IUserProduct product)
        {
            // The currently open popup is closed first in every branch, including the purchase
            // path.
            _messageBus.Publish(new CloseCurrentPopupMessage(this, false));
            var extensionData = product.ProductTemplate.GetExtensionData<ConvertibleProductExtension>();
            var resultTemplate = _productManager.GetTemplate(extensionData.Result);
            if (product.Count >= extensionData.RequiredAmount)
            {
                // Count / RequiredAmount is already integer division, so the floor changes
                // nothing. Example: Count 11, RequiredAmount 5 gives 2 and the many-popup; Count 7
                // gives 1 and the single popup. RequiredAmount must be positive, because zero
                // makes this division throw.
                int possibleConversions = Mathf.FloorToInt(product.Count / extensionData.RequiredAmount);
                if (possibleConversions == 1)
                {
                    string title = Loca.Get("convert_product_popup_title");
                    string content = Loca.Get("convert_product_popup_content");
                    var data = new ConvertProductNotificationData
                    {
                        Title = title,
                        Content = content,
                        Item = product,
                        Icon = resultTemplate.Skin
                    };

                    // The OK button leads to OnConvertConfirmed, which reads Item back out of this
                    // data object. The popup icon shows the result product's skin.
                    NotificationConfig standardConfig = new NotificationConfig(typeof(StandardNotification), new NotificationButton[] {
                        new NotificationButton(Loca.Get("alert_button_ok"), OnConvertConfirmed)}, data);
                    _messageBus.Publish(new ShowPopupMessage(this, standardConfig));
                }
                else
                {
                    string title = Loca.Get("convert_product_popup_title");
                    string content = Loca.Get("convert_products_popup_content", new[] { "amount", possibleConversions.ToString() });
                    ConvertManyNotificationData data = new ConvertManyNotificationData
                    {
                        Title = title,
                        Content = content,
                        Product = product
                    };
                    // The OK button leads to OnConvertManyConfirmed. That callback reads the
                    // product and chosen amount from the ConvertManyNotification component itself,
                    // not from this data.
                    NotificationConfig standardConfig = new NotificationConfig(typeof(ConvertManyNotification), new NotificationButton[] {
                        new NotificationButton(Loca.Get("alert_button_ok"), OnConvertManyConfirmed)}, data);
                    _messageBus.Publish(new ShowPopupMessage(this, standardConfig));
                }
            }
            else
            {
                // Example: RequiredAmount 5 and Count 3 pass 2 as the missing count.
                CompleteConvertible(product, extensionData.RequiredAmount - product.Count);
            }
        }

        /// <summary>
        /// Dust is tried first. HasSufficientBalance returning PaymentFailure.NONE means the
        /// balance covers the price. Each request is built with its price before the player
        /// confirms. Accepting the confirmation popup runs the request through the payment manager.
        /// If neither currency suffices, the insufficient-balance alert is published for the dust
        /// price with the dust failure reason. missingCount appears only in the dust popup text.
        /// </summary>
        private void CompleteConvertible(IUserProduct product, int missingCount)
        {
            var dustPrice = CompleteConvertibleRequest.CalcPrice(product);
            var dustBalance = _balance.HasSufficientBalance(dustPrice, 1);

            if (dustBalance == PaymentFailure.NONE)
            {
                var request = new CompleteConvertibleRequest(product, false);
                request.ShowConfirmationPopup(Loca.Get("complete_parts_title"),
                                              Loca.Get("complete_parts_text", new[] { "missing", missingCount.ToString() }),
                                              not => _payment.ExecuteRequest(request), null, null, "alert_button_yes");
            }

            else
            {
                var premiumPrice = CompleteConvertibleRequest.CalcPrice(product, true);
                var premiumBalance = _balance.HasSufficientBalance(premiumPrice, 1);

                if (premiumBalance == PaymentFailure.NONE)
                {
                    var request = new CompleteConvertibleRequest(product, true);
                    request.ShowConfirmationPopup(Loca.Get("complete_parts_premium_title"),
                                                  Loca.Get("complete_parts_premium_text", new[] { "required", dustPrice.Amount.ToString() }),
                                                  not => _payment.ExecuteRequest(request), null, null, "alert_button_yes"
                    );
                }
                else
                {
                    _messageBus.Publish(_balance.ShowInsufficientAlert(dustPrice, 1, dustBalance));
                }
            }
        }

        /// <summary>
        /// Reverse lookup from a result product id to the template whose parts convert into it. It
        /// scans all templates in order and returns the first match, or null if there is none.
        /// Templates without a convertible extension are skipped.
        /// </summary>
        public IProductTemplate FindProductSource(string productId)
        {
            var product = _productManager.GetTemplates();

            foreach (var productTemplate in product)
            {
                var convertibleExtension = productTemplate.GetExtensionData<ConvertibleProductExtension>();
                if (convertibleExtension != null && convertibleExtension.Result == productId) return productTemplate;
            }

            return null;
        }

        void OnConvertConfirmed(INotification notification)
        {
            // The cast relies on the single-conversion popup having been built with
            // ConvertProductNotificationData in ConvertProduct. The conversion factor is fixed at
            // 1.
            ConvertProductNotificationData data = (ConvertProductNotificationData)notification.GetData();
            ConvertProductCommand command = new ConvertProductCommand(data.Item, 1);
            command.Execute();
        }

        void OnConvertManyConfirmed(INotification notification)
        {
            // The notification itself is cast here, because the chosen amount lives in the
            // component's pager.
            ConvertManyNotification convertManyNotification = (ConvertManyNotification)notification;
            ConvertProductCommand command = new ConvertProductCommand(convertManyNotification.GetProduct, convertManyNotification.GetChosenAmount);
            command.Execute();
        }

        /// <summary>
        /// The extension is built only when the template JSON has "convertible_info". Otherwise it
        /// returns null, which callers such as FindProductSource treat as "not convertible".
        /// "required_amount" and "result_amount" go through int.Parse on their text, so non-integer
        /// values throw a FormatException. ResultTemplate is looked up immediately from the
        /// "result" id.
        /// </summary>
        public IProductTemplateExtension GetExtensionData(IProductTemplate template, Newtonsoft.Json.Linq.JToken data)
        {
            if (data["convertible_info"] != null)
            {
                string result = data["convertible_info"]["result"].ToString();
                var convertibleExtension = new ConvertibleProductExtension
                {
                    RequiredAmount = int.Parse(data["convertible_info"]["required_amount"].ToString()),
                    Result = result,
                    ResultAmount = int.Parse(data["convertible_info"]["result_amount"].ToString()),
                    ResultTemplate = _productManager.GetTemplate(result)
                };
                return convertibleExtension;
            }

            return null;
        }


        /// <summary>
        /// This extender adds nothing to user products. It supplies no user-product extension in
        /// either overload and ignores amount changes.
        /// </summary>
        public IUserProductExtension GetExtensionData(IUserProduct product, Newtonsoft.Json.Linq.JToken data)
        {
            return null;
        }

        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, IProductTemplate template)
        {
            return null;
        }
    }
}
