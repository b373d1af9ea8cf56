/*
 * Keeps the player's ad-video state and the UI hooks for it. The constructor subscribes to
 * user-data messages, and each login replaces the shared UserAdInfos and publishes a button
 * message whose click opens a yes/no popup. A yes runs ShowVideoAd, which executes the reward
 * command against that same UserAdInfos, and RedeemVideoPoints turns collected points into premium
 * currency. Once initialized, each simulation tick drops tracked videos older than a day.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;

namespace Quatatia.Alvario.Ads
{
	public class AdManager : InitializableService, IAdsManager
	{
		float _timer = 0;
		private IUserManager _userManager;
		private UserAdInfos _userAdInfos;
		private ICoroutineStarter _coroutineStarter;
		
		
		public AdManager(IMessageBus messageBus, ICoroutineStarter coroutineStarter) : base(messageBus)
		{
			// Subscribed in the constructor rather than in InitializeSelf, so login data is
			// handled even if it arrives before this service initializes.
			_bus.Subscribe<UserDataReceivedMessage>(OnUserLogin);
			_coroutineStarter = coroutineStarter;
		}
		
		public override int PriorityNum { get { return 3; } }
		
		public IUserAdInfos AdInfos { get { return _userAdInfos; } }

		protected override void InitializeSelf()
		{
			_userManager = ServiceLocator.Instance.GetService<IUserManager>();
			IsInitializedSelf = true;
			
			AddSubscribtionForCleanup(_bus.Subscribe<SimTickMessage>(OnSimTick));
		}

		private void OnSimTick(SimTickMessage obj)
		{
			_userAdInfos.ExpireTrackedVideos();
		}

		private void OnUserLogin(UserDataReceivedMessage msg)
		{
			// A null video list becomes an empty one, which gives the full daily allowance;
			// UserAdInfos keeps this list as its own tracked list.
			_userAdInfos = new UserAdInfos(msg.UserData.VideoAds ?? new List<EpochTime>(), msg.UserData.VideoAdPoints);
			_bus.Publish(new AddAdVideoButtonMessage(this, OnClickVideoButton, _userAdInfos));
		}

		private void OnClickVideoButton(UserAdInfos data)
		{
			// The no button carries a null action; only the yes button runs ShowVideoAd.
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(type: typeof(StandardNotification), 
				buttons: new []
				{
					new NotificationButton(Loca.Get("alert_button_no"), null, NotificationButtonType.Standard), 
					new NotificationButton(Loca.Get("alert_button_yes"), (INotification _) => ShowVideoAd())
				}, data: new StandardNotificationData
			{
				Content = Loca.Get("popup_want_to_play_video_desc"),
				Title = Loca.Get("popup_want_to_play_video_title")
			})));
		}

		protected override void DeInitializeSelf()
		{
		}
		
		public void ShowVideoAd()
		{
			// the ad network is a service outside this client: the video counts as watched at once
			new ReceiveAdVideoRewardsCommand(this).Execute();
		}

		public void ShowAdsOverview()
		{
			_bus.Publish(new Navigate(this, typeof (AdsOverviewWindow), NavigateAction.Show,
				WindowMode.ShowOverlay, null, true, true, true));
		}

		public void RedeemVideoPoints()
		{
			// The command works on the shared UserAdInfos, so the points change it makes reaches
			// the overview window through EventVideosChanged.
			RedeemVideoPointsCommand redeemCommand = new RedeemVideoPointsCommand(_userAdInfos);
			
			redeemCommand.Execute();
		}
	}
}
