/*
 * When Init runs, fills a friend visitor's context menu with the friend's name, level and help
 * date, all read from the entity's FriendVisitorDataProvider.
 */
using System;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.FriendVisitors
{
	public class FriendVisitorContextMenu : ContextMenuBase
	{
		public Text Name;

		public Text Level;

		public Text HelpInfo;

		public override void Init()
		{
			base.Init();
			FriendVisitorData data = _entity.GetModule<FriendVisitorDataProvider>().Data;
			Name.text = data.Friend.Name;
			Text level = Level;
			int lvl = data.Friend.Level;
			level.text = lvl.ToString();
			Helper.EpochTime epochTime = data.Friend.Relation.FriendHelpedDate(data.Friend.Id);
            // A null date from FriendHelpedDate means no help date is recorded, so the
            // never-helped text is shown instead.
            HelpInfo.text = ((epochTime != null) ? Loca.Get("friend_helped_date_info", "date", Helper.DateUtils.DateOnlyString(epochTime.DateTime)) : Loca.Get("friend_never_helped_info"));
		}
	}
}
