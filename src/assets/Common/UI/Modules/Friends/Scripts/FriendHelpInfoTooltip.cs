/*
 * Supplies a tooltip title for a friend slot: with a friend view model it names the friend, adding
 * the date the friend last helped if the relation has one, and without a view model it returns an
 * empty string. ToolTipText is a plain settable property that this component does not fill.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Achievements;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendHelpInfoTooltip : MonoBehaviour, ITextToolTipProvider
    {
        public FriendViewModel FriendViewModel;
		#region ITextToolTipProvider implementation
		public string ToolTipText {
			get;
			set;
		}

		public string ToolTipTitle {
			get {
				if (FriendViewModel != null)
                {
                    // Needs FriendSlot and its Friend to be set whenever FriendViewModel is; a
                    // null date selects the "not helped" text below.
                    var helpedDate = FriendViewModel.FriendSlot.Friend.Relation.FriendHelpedDate(FriendViewModel.FriendSlot.Friend.Id);
                    if (helpedDate != null)
                    {
                        // The localized text gets two named parameters: the friend's name and the
                        // help date with the time of day removed.
                        return Loca.Get("tooltip_friend_info", "friendName", FriendViewModel.FriendSlot.Friend.Name,
                                                               "helpDate", DateUtils.DateOnlyString(helpedDate.DateTime));
                    }
                    
                    return Loca.Get("tooltip_friend_info_not_helped", "friendName", FriendViewModel.FriendSlot.Friend.Name);
                }
                
                return string.Empty;
			}
		}
		#endregion
    }
}
