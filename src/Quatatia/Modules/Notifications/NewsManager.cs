/*
 * Registers popup handlers for three backend notification types during initialization. Types 183
 * and 182 return a cross-promotion popup config to the notification manager. Type 181 builds a
 * news popup, loading a background texture from the CDN first when one is named, and publishes it
 * directly. Button presses go through HandleLink, which opens the payment window for
 * "action:payment" and opens any link without "action:" as a URL.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Modules.News;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Services;
using Alvario.Stonies.Tracking.CrossPromotion;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class NewsManager : GalsaNia.Core.Application.InitializableService
    {
        IBackendNotificationManager _notifications;
        IPremiumPaymentManager _payment;
        string _cdn;

        const int EN_NOTIFICATION_TYPE_TEXT_NEWS_ADVERT = 183;
        const int EN_NOTIFICATION_TYPE_TEXT_NEWS_FORCED = 182;
        const int EN_NOTIFICATION_TYPE_TEXT_NEWS = 181;

        public NewsManager(IMessageBus messageBus, IBackendNotificationManager notifications, IPremiumPaymentManager payment, ICoroutineStarter coroutineStarter) : base(messageBus)
        {
            _notifications = notifications;
            _payment = payment;

            // The coroutine starter must be a Bootstrap, because its Config supplies the CDN base
            // URL.
            var bootstrap = coroutineStarter as Bootstrap;
            _cdn = bootstrap.Config.GetValue("cdn/baseurl");
        }

        public override int PriorityNum
        {
            get { return 8; }
        }

        protected override void InitializeSelf()
        {
            _notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TEXT_NEWS_ADVERT, HandleCrossPromotion);
            _notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TEXT_NEWS_FORCED, HandleCrossPromotion);
            _notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TEXT_NEWS, HandleNews);
            IsInitializedSelf = true;
        }

        public NotificationConfig HandleNews(Notifications.DataTransfer.VOBackendNotification notification)
        {
            // A non-empty background parameter becomes a path under /assets/; for example,
            // "news/x.png" gives "/assets/news/x.png", which is later prefixed with the CDN base
            // URL. An empty parameter leaves backgroundPath null.
            var backgroundPath = !String.IsNullOrEmpty(notification.Params["background"].ToString()) ? "/assets/"+notification.Params["background"] : null;
            if (String.IsNullOrEmpty(backgroundPath))
	        {
		     ShowNewsPopup(notification);
	         }
            else
            {
                // The texture arrives in a callback, so the popup is published from there rather
                // than returned. As a result, this method always returns null and the manager
                // queues nothing for type 181.
                GalsaNia.Quatatia.Resource.TextureLoader.Instance.GetTexture(_cdn + backgroundPath, (tex) =>
                {
                    ShowNewsPopup(notification, tex);
                });
            }

            return null;
        }

        void ShowNewsPopup(Notifications.DataTransfer.VOBackendNotification notification, UnityEngine.Texture2D background = null)
        {
            // An empty advert_linktarget becomes a null link. A link containing "action:payment"
            // gives the button the premium shop label, and any other link, or no link, gives it
            // the OK label.
            var link = !String.IsNullOrEmpty(notification.Params["advert_linktarget"].ToString()) ? notification.Params["advert_linktarget"].ToString() : null;

            var buttonText = !String.IsNullOrEmpty(link) && link.Contains("action:payment") ? Loca.Get("alert_button_premium_shop") : Loca.Get("alert_button_ok");

            // create generic notification popup
            var type = typeof(NewsNotification);
            NotificationButton[] buttons =
            {
                new NotificationButton(buttonText, (not) => {
                    // Close runs before the link is handled.
                    not.Close();
                    HandleLink(link);
                })
            };

            var popupData = new NewsData {
                Id = notification.Id,
                Background = background,
                Content = notification.Params["body"].ToString(),
                Title = notification.Params["title"].ToString(),
                AnimalId = !String.IsNullOrEmpty(notification.Params["animal_id"].ToString()) ? notification.Params["animal_id"].ToString() : null,
            };
            var config = new NotificationConfig(type, buttons, popupData);
            _bus.Publish<Notifications.Messages.ShowPopupMessage>(new Notifications.Messages.ShowPopupMessage(this, config));
        }

        public NotificationConfig HandleCrossPromotion(Notifications.DataTransfer.VOBackendNotification notification)
        {
            var type = typeof(CrossPromotionNotification);
            NotificationButton[] buttons =
            {
                new NotificationButton(Loca.Get("alert_button_ok"), (not) => {
                    (not as CrossPromotionNotification).OnOkay();
                })
            };
            
            var popupData = new CrossPromotionNotificationData
            {
                Id = notification.Id,
                ImageUrl = "/assets/" + notification.Params["advert_background"],
                Link = notification.Params["advert_linktarget"].ToString(),
                ColorValue = notification.Params["advert_bgcolor"].ToString(),
            };
            // Unlike the news handler, this one returns its config, so BackendNotificationManager
            // sorts and publishes it with the rest of the batch.
            var config = new NotificationConfig(type, buttons, popupData);
            return config;
        }

        public void HandleLink(string link)
        {
            if (String.IsNullOrEmpty(link))
            {
                return;
            }

            if (link.Contains("action:"))
            {
                // The split must yield exactly two parts; for example, "action:payment" gives
                // ["action", "payment"], while "action:payment:x" yields three parts and does
                // nothing. Only "payment", compared case-insensitively, has an effect.
                var splitted = link.Split(':');
                if (splitted.Length == 2)
                {
                        var action = splitted[1];
                        switch (action.ToLower())
                        {
                            case "payment":
                            _payment.OpenPaymentWindow();
                            break;
                        }
                }
            }
            else
            {
                // Links without "action:" are passed unchanged to Application.OpenURL.
                UnityEngine.Application.OpenURL(link);
            }
        }
    

        protected override void DeInitializeSelf()
        {
        }
    }
}
