/*
 * Shows a green fast-forward pin while video ads are unlocked and an ad is available, and opens
 * the ads overview when the pin is clicked. Init gets the services, subscribes to unlock, ad-info
 * and de-init messages, and builds the pin config. The ad info arrives later by message, and its
 * EventVideosChanged event rechecks the pin until de-init unsubscribes it.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Pins.Scripts;
using GalsaNia.Quatatia.Modules.Unlocking;
using System;
using Quatatia.Alvario.Ads;

namespace Quatatia.Alvario.Modules.Ads {
	public class VideoAdPinProvider : PinProvider {
		private PinConfig _adPin;
		private IUnlockManager _unlockManager;
		private UserAdInfos _adInfo;
		private IAdsManager _adsManager;

		protected override void Init() {
			base.Init();
			_unlockManager = ServiceLocator.Instance.GetService<IUnlockManager>();
			// The unlock subscription is made only while video ads are still locked, and any
			// unlock message rechecks the pin.
			if (!_unlockManager.IsFeatureUnlocked(UnlockableFeature.VideoAds)) {
				_messageBus.Subscribe<UnlockedObjectMessage>(delegate (UnlockedObjectMessage m) {
					UpdatePin();
				});
			}

			_adsManager = ServiceLocator.Instance.GetService<IAdsManager>();
			_messageBus.Subscribe<AddAdVideoButtonMessage>(OnAdInfoReceived);
			_messageBus.Subscribe<GalsaNia.Core.Application.DeInitializeApplicationMessage>(OnDeInit);

			// RemoveOnClick is false, so the pin stays after a click until UpdatePin hides it.
			_adPin = new PinConfig("show_ad_pin", PinBaseType.GreenPin, Single.PositiveInfinity) {
				RemoveOnClick = false,
				IconName = "icon_fast_forward"
			};
		}

		private void OnDeInit(GalsaNia.Core.Application.DeInitializeApplicationMessage obj) {
			if (_adInfo != null) {
				_adInfo.EventVideosChanged -= UpdatePin;
				_adInfo = null;
			}
		}

		private void OnAdInfoReceived(AddAdVideoButtonMessage obj) {
			_adInfo = obj.Data;
			_adInfo.EventVideosChanged += UpdatePin;
		}

		private void UpdatePin() {
			// All three conditions must hold; before ad info arrives, the pin stays hidden.
			if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.VideoAds) && _adInfo != null && _adInfo.AdAvailable) {
				ShowPin(_adPin);
			} else {
				HidePin(_adPin);
			}
		}

		public override void PinClicked(PinConfig config) {
			if (config == _adPin) {
				_adsManager.ShowAdsOverview();
			}
		}

		public override float GetOffsetX() {
			return 0;
		}

		public override float GetOffsetY() {
			return 100;
		}
	}
}
