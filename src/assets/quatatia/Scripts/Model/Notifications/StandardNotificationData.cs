/*
 * Data for a standard notification popup: text, icon keys, prices, an avatar, a close callback and
 * extra display data, read by StandardNotification when the popup is built. Its WindowMode always
 * requests the modal overlay from PopupManager.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class StandardNotificationData : BaseNotificationData
    {
        public const string ICON_ERROR = "b_animals_n";

        public override WindowMode WindowMode
        {
            get
            {
                return global::WindowMode.ShowOverlay;
            }
        }

        public string SubTitle 
        { 
            get; set; 
        }

        /// <summary>
        /// A key resolved through IconUtils.GetIcon; null or empty leaves the icon hidden.
        /// </summary>
        public string Icon
        {
            get;
            set;
        }

        /// <summary>
        /// Null is treated as no prices and empties the price list.
        /// </summary>
        public IEnumerable<IBasePrice> Prices
        {
            get; set;
        }

        /// <summary>
        /// An optional icon displayed above the normal one. 
        /// </summary>
        public string IconOverlay
        {
            get;
            set;
        }

        public int FixedImageHeight
        {
            get;
            set;
        }

        public float FixedImageAspect
        {
            get;
            set;
        }

        /// <summary>
        /// StandardNotification replaces null with an empty list when it processes the data.
        /// </summary>
        public List<PopupDisplayData> AdditionalData
        {
            get;set;
        }

        public IProductTemplate Product
        {
            get;
            set;
        }

        public Avatar.VOAvatar Avatar
        {
            get;
            set;
        }

        /// <summary>
        /// Copied into the view's close handler when the data is processed.
        /// </summary>
        public NotificationButton.NotificationDelegate OnClose
        {
            get;
            set;
        }
    }
}
