/*
 * Window that shows ad progress. It fetches the ads manager when services are registered, sets the
 * progress bar maximum to videos_per_premium on Init, and refreshes its buttons and texts whenever
 * UserAdInfos raises EventVideosChanged. Its buttons call the manager to watch a video or redeem
 * points.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Quatatia.Alvario.Ads
{
	public class AdsOverviewWindow : BaseWindow
	{
		public Button RedeemButton;
		public Button WatchButton;
		
		public ProgressBar WatchProgress;

		public Text RedeemDesc;
		public Text AdvisorText;

		private IAdsManager _manager;

		public void RedeemWatches()
		{
			_manager.RedeemVideoPoints();
		}

		public void WatchVideo()
		{
			_manager.ShowVideoAd();
		}

		protected override void registerServices ()
		{
			base.registerServices ();
			_manager = _serviceLocator.GetService<IAdsManager>();
		}
		
		protected override void Init()
		{
			base.Init ();
			_manager.AdInfos.EventVideosChanged += OnVideosChanged;
			WatchProgress.MaxAmount = Const.Get("videos_per_premium");
			
			Refresh();

		}

		protected override void DeInit()
		{
			base.DeInit ();
			// Must mirror the subscription made in Init, or the shared UserAdInfos keeps calling
			// into this closed window.
			_manager.AdInfos.EventVideosChanged -= OnVideosChanged;
		}

		private void OnVideosChanged()
		{
			Refresh();
		}

		private void Refresh()
		{
			WatchProgress.CurrentAmount = _manager.AdInfos.VideoPoints;	
			// For example, with videos_per_premium at 5, redeeming is enabled from 5 points on.
			RedeemButton.interactable = _manager.AdInfos.VideoPoints >= WatchProgress.MaxAmount;
			WatchButton.interactable = _manager.AdInfos.AdAvailable;
			AdvisorText.text =
				!_manager.AdInfos.AdAvailable ? Loca.Get("window_ads_no_ad_available") : Loca.Get("window_ads_ad_available");
			// Passes the requirement as the "requiredads" token, which fills "$requiredads" or
			// "[requiredads]" in the description.
			RedeemDesc.text = Loca.Get("window_ads_redeem_description", "requiredads", Const.Get("videos_per_premium") + "");
		}


	}
}
