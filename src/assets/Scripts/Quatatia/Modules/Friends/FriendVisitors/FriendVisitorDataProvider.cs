/*
 * Entity module that ties a park visitor entity to one friend. It names the context menu type and
 * supplies its three buttons. On each UpdateSimulation tick it shows or hides gift, message and
 * help pins, using the friends manager and the relation. Pin clicks lead to the same actions as
 * the buttons. The friend lives in Data and can be replaced through UpdateFriendData, so every
 * later read sees the new friend.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.FriendVisitors
{
	public class FriendVisitorDataProvider : IGameEntityModule, IContextMenuProvider, IContextMenuButtonProvider, ISimulationListener, IPinActionHandler, IRenderListenerModule
	{
		private IFriendsManager _friendsManager;

		private IMessageBus _bus;

		private PinModule _pinModule;

		/// <summary>
		/// These pin configs are instance fields, so each provider owns its own three.
		/// CommitPinAction tells them apart by comparing against these fields.
		/// </summary>
		private readonly PinConfig GIFT_PIN = new PinConfig("friend_gift_pin", PinBaseType.OrangePin, float.PositiveInfinity)
		{
			RemoveOnClick = true,
			OffsetY = 250,
			IconName = "geschenke_blau",
			Depth = 11
		};

		private readonly PinConfig MESSAGE_PIN = new PinConfig("friend_message_pin", PinBaseType.OrangePin, float.PositiveInfinity)
		{
			RemoveOnClick = true,
			OffsetY = 250,
			IconName = "envelope_full",
			Depth = 12
		};

		private readonly PinConfig HELPED_PIN = new PinConfig("friend_helped_pin", PinBaseType.OrangePin, float.PositiveInfinity)
		{
			RemoveOnClick = true,
			OffsetY = 250,
			IconName = "2_hearts_l_grey",
			Depth = 13
		};

		public FriendVisitorData Data
		{
			get;
			private set;
		}

		public GameEntity Owner
		{
			get;
			set;
		}

		public bool AvoidContextMenuWhenHandled => false;

		public System.Type ContextMenu => typeof(FriendVisitorContextMenu);

		public FriendVisitorDataProvider(FriendVisitorData data, IFriendsManager friendsManager, IMessageBus bus, PinModule pinModule)
		{
			Data = data;
			_friendsManager = friendsManager;
			_bus = bus;
			_pinModule = pinModule;
		}

		/// <summary>
		/// This is a lazy iterator, so the relation is read when the menu enumerates the buttons,
		/// not when the method is called.
		/// </summary>
		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
		{
			// The visit button is enabled only while HelpedFriend is false for this friend's Id.
			// Its icon comes from GetHelpIcon.
			ContextMenuButtonConfig buttonData = new ContextMenuButtonConfig
			{
				Icon = GetHelpIcon(),
				Enabled = (!Data.Friend.Relation.HelpedFriend(Data.Friend.Id)),
				CloseOnClick = true,
				ClickDelegate = OnVisitClicked,
				ToolTip = Loca.Get("tt_context_menu_visit_friend"),
				Priority = -5f
			};
			yield return buttonData;
			buttonData = new ContextMenuButtonConfig
			{
				Icon = "envelope_full",
				CloseOnClick = true,
				ClickDelegate = OnWriteMessageClicked,
				ToolTip = Loca.Get("tt_context_menu_write_friend")
			};
			yield return buttonData;
			buttonData = new ContextMenuButtonConfig
			{
				Icon = "icon_info",
				Color = ContextMenuButtonColor.Blue,
				CloseOnClick = true,
				ClickDelegate = OnShowInfosClicked,
				ToolTip = Loca.Get("tt_context_menu_show_friend"),
				Priority = 5f
			};
			yield return buttonData;
		}

		public void UpdateFriendData(IFriend friend)
		{
			Data.Friend = friend;
		}

		private string GetHelpIcon()
		{
            // FriendHelped and HelpedFriend both true gives 2_hearts_pink, only FriendHelped gives
            // 2_hearts_l_grey, only HelpedFriend gives 2_hearts_r_grey, and neither gives
            // 2_hearts_grey.
            string icon = Data.Friend.Relation.FriendHelped(Data.Friend.Id) && Data.Friend.Relation.HelpedFriend(Data.Friend.Id) ? "2_hearts_pink" : (Data.Friend.Relation.FriendHelped(Data.Friend.Id) ? "2_hearts_l_grey" : (Data.Friend.Relation.HelpedFriend(Data.Friend.Id) ? "2_hearts_r_grey" : "2_hearts_grey"));
			return icon;
		}

		private void OnVisitClicked(ContextMenuButton button)
		{
			_friendsManager.Visits.VisitFriend(Data.Friend);
		}

		private void OnWriteMessageClicked(ContextMenuButton button)
		{
			ShowMessages();
		}

		private void ShowMessages()
		{
			// The true flag is the only difference from OnShowInfosClicked, which opens the same
			// FriendsWindow with false.
			FriendsWindowAction friendsWindowAction = new FriendsWindowAction(Data.Friend, true);
			_bus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.None, friendsWindowAction));
		}

		private void OnShowInfosClicked(ContextMenuButton button)
		{
			FriendsWindowAction friendsWindowAction = new FriendsWindowAction(Data.Friend, false);
			_bus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.None, friendsWindowAction));
		}

		public void AdvanceSimulation(ParkState state)
		{
		}

		/// <summary>
		/// Each tick sets all three pins from the current state, so a pin disappears as soon as its
		/// condition stops holding.
		/// </summary>
		public void UpdateSimulation()
		{
			if (_friendsManager.Gifts.FriendHasGift(Data.Friend))
			{
				_pinModule.ShowPin(GIFT_PIN);
			}
			else
			{
				_pinModule.HidePin(GIFT_PIN);
			}
			if (_friendsManager.Messages.FriendHasUnreadMessages(Data.Friend))
			{
				_pinModule.ShowPin(MESSAGE_PIN);
			}
			else
			{
				_pinModule.HidePin(MESSAGE_PIN);
			}
			// The help pin shows only when FriendHelped is true and HelpedFriend is false, the
			// same case that gives 2_hearts_l_grey in GetHelpIcon.
			if (Data.Friend.Relation.FriendHelped(Data.Friend.Id) && !Data.Friend.Relation.HelpedFriend(Data.Friend.Id))
			{
				_pinModule.ShowPin(HELPED_PIN);
			}
			else
			{
				_pinModule.HidePin(HELPED_PIN);
			}
		}

		public void CommitPinAction(PinConfig pinConfig)
		{
			// The gift pin collects the friend's gifts, the message pin opens the messages and the
			// help pin starts a visit. Any other config does nothing.
			if (pinConfig == GIFT_PIN)
			{
				_friendsManager.Gifts.CollectGiftsOfFriend(Data.Friend);
			}
			else if (pinConfig == MESSAGE_PIN)
			{
				ShowMessages();
			}
			else if (pinConfig == HELPED_PIN)
			{
				_friendsManager.Visits.VisitFriend(Data.Friend);
			}
		}

		public void OnRendererInit()
		{
			// Writes the friend's name into the first Text under the rendered prefab. If there is
			// none, nothing changes.
			Text nameText = (Owner.Renderer as MeshRenderModule).PrefabInstance.GetComponentInChildren<Text>();
			if (nameText != null)
			{
				nameText.text = Data.Friend.Name;
			}
		}

		public void OnRendererDeInit()
		{
		}
	}
}
