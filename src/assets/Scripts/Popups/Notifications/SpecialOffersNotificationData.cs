/*
 * Payload for the special offers popup. It carries the offers to show, with default flags, normal
 * priority, overlay window mode and an always-available close button.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
	public class SpecialOffersNotificationData : INotificationData
	{
		#region INotificationData implementation
		
		public IEnumerable<VOSpecialOffer> Offers { get; set; }
		
		public IEnumerable<VOSpecialOfferTemplate> Templates { get; set; }
		
		public PopupFlag DefaultPopupsFlags
		{
			get
			{
				return PopupFlag.Default;
			}
		}
		
		public PopupFlag PopupFlags
		{
			get
			{
				return PopupFlag.Default;
			}
		}
		
		public PopupPriority Priority
		{
			get
			{
				return PopupPriority.PRIORITY_NORMAL;
			}
		}
	
		public WindowMode WindowMode
		{
			get
			{
				return global::WindowMode.ShowOverlay;
			}
		}
		
		public string Title
		{
			get;
			set;
		}
		
		public string Content
		{
			get;
			set;
		}
		
	
		public bool MayUseCloseButton
		{
			get
			{
				return true;
			}
			// The setter discards its value, so MayUseCloseButton always stays true.
			set
			{
			}
		}
		
		
		public bool Equals (INotificationData other)
		{
			// Equality is decided by type alone, so any two instances compare equal whatever
			// offers they hold.
			return other is SpecialOffersNotificationData;
		}
		#endregion
	}
}
