/*
 * A notification button that shows a price: its label is the price amount, and its click callback
 * receives both the notification and the price. Register fills in the text and shows the child
 * image that matches the currency.
 */
using System;
using System.Linq;

using UnityEngine.UI;

using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Notifications
{
	public class PriceNotificationButton : NotificationButton
	{
		IPrice _price;
		public delegate void PriceNotificationDelegate(INotification notification, IPrice price);
		PriceNotificationDelegate _onClick;

		public PriceNotificationButton(IPrice price, PriceNotificationDelegate handler = null) : base("")
		{
			this._price = price;
			this._onClick = handler;
        }

        public override void Register(Button button)
        {
            base.Register(button);
            var text = button.gameObject.GetComponentInChildren<Text>();
            if (text != null)
                text.text = _price.Amount + "";

            // Passing true includes inactive images, so a currency icon that starts hidden is
            // still found.
            var images = button.gameObject.GetComponentsInChildren<Image>(true);
            if (images.Count() == 0)
                return;
			
            // Any currency other than Default and Premium leaves the name empty, and then only an
            // image whose sprite name is empty would match.
            string currency = "";
            switch (_price.Currency)
            {
                case Currency.Default:
                    currency = "icon_money";
                    break;
                case Currency.Premium:
                    currency = "icon_diamond";
                    break;
            }
            var icon = images.ToList().FirstOrDefault(x => x.sprite.name == currency);
            if (icon != null)
                icon.gameObject.SetActive(true);
        }
		/// <summary>
		/// Overrides the base handler so the price-aware delegate is called; the base class's
		/// _onClick stays null because base("") passes no handler.
		/// </summary>
		protected override void OnClickHandler()
		{
			if (_onClick != null) _onClick(Notification, _price);
        }
    }
}
