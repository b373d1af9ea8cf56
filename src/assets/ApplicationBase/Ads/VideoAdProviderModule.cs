/*
 * Keeps the fast-forward pin in step with the ads manager's availability and offers a building
 * context-menu button; both the pin and the button open the ads overview. The constructor
 * subscribes to EventVideosChanged and sets the pin state straight away. Dispose removes that
 * subscription again.
 */
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.Buildings;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quatatia.Alvario.Ads {
	public class VideoAdProviderModule : IPinActionHandler, IDisposable, IContextMenuButtonProvider, IContextMenuProvider {
		private PinConfig _adPin;
		private IAdsManager _manager;
		private PinModule _pinModule;

		public VideoAdProviderModule(IAdsManager manager, PinModule pinModule) {
			_manager = manager;
			_manager.AdInfos.EventVideosChanged += OnVideosChanged;
			_adPin = new PinConfig("show_ad_pin", PinBaseType.GreenPin, Single.PositiveInfinity) {
				RemoveOnClick = false,
				IconName = "icon_fast_forward"
			};
			_pinModule = pinModule;
			// Sets the pin from the current state so it is correct before any change event fires.
			UpdatePin();
		}

		public bool AvoidContextMenuWhenHandled => false;

		/// <summary>
		/// The button is offered for BuildingContextMenu.
		/// </summary>
		public Type ContextMenu => typeof(BuildingContextMenu);

		public void CommitPinAction(PinConfig pinConfig) {
			_manager.ShowAdsOverview();
		}

		public void Dispose() {
			_manager.AdInfos.EventVideosChanged -= OnVideosChanged;
		}

		private void OnVideosChanged() {
			UpdatePin();
		}

		private void UpdatePin() {
			if (_manager.AdInfos.AdAvailable) {
				_pinModule.ShowPin(_adPin);
			} else {
				_pinModule.HidePin(_adPin);
			}
		}

		/// <summary>
		/// This is an iterator, so a new button config is built on each enumeration, with its
		/// tooltip looked up from Loca at that time.
		/// </summary>
		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig() {
			var button = new ContextMenuButtonConfig();
			button.Icon = "icon_fast_forward";
			button.CloseOnClick = true;
			button.ClickDelegate = OnShowAdsWindow;
			button.ToolTip = Loca.Get("tt_show_window_ads");
			yield return button;
		}

		private void OnShowAdsWindow(ContextMenuButton button) {
			_manager.ShowAdsOverview();
		}
	}
}
