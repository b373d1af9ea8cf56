/*
 * Reports one finished help job in a friend's park as an instant command and applies its local
 * rewards. The transfer data identifies the invite and the minigame type. ExecuteCommand grants XP
 * scaled by level, bumps two statistics, stamps the job-done time on the listed relations and adds
 * one friend point to the balance.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Visit
{
	public class FriendJobDoneCommand : AbstractCommand
	{
		private IFriend _friend;
		private IMinigame _completedGame;
		
		public FriendJobDoneCommand(IFriend friend, IMinigame completedGame)
		{
			this._friend = friend;
			this._completedGame = completedGame;
            // Marks the command for the instant batch type.
            this._batchType = BatchType.Instant;
		}

		public override string CommandName
		{
			get
			{
				return "friendJobDone";
			}
		}
		
		protected override void AddTransferData(Dictionary<string, object> data)
		{
            data.Add ("invite_id", this._friend.InviteId);
			data.Add("count", 1);
			// The game type is sent as the lower-cased enum name.
			data.Add("game_type", _completedGame.Type.ToString().ToLower());
		}
		
		protected override void ExecuteCommand()
		{
			IUserLevelProvider userLevelProvider = ServiceLocator.Instance.GetService<IUserLevelProvider>();
			// XP grows linearly with the player's level: with a base of 10 and an increase of 2, a
			// level-5 player gets 10 + 2 * 4 = 18, and a level-1 player gets just the base.
			int xp = (int)Math.Floor((double)(Const.Get("friend_help_xp_base") + Const.Get("friend_help_xp_increase") * (userLevelProvider.Level.Level - 1)));
			userLevelProvider.GrantXp(xp, Vector3.zero);

            // increase park stats                                                           
            _statistics.IncrementStat(_completedGame.Type.ToString().ToLower() + "_minigame_finished", 1f);
            _statistics.IncrementStat("friends_helped", 1f);

            // Stamps the current epoch time on the relations listed for this friend, matching each
            // one by UserId against the friend's Id.
            foreach (VORelationInfo friend in this._friend.Relation.Friends)
            {
                if (friend.UserId != this._friend.Id) // Do not update the one that is visited
                {
                    friend.JobDoneDate = EpochTime.NOW();
                }
            }
			BalanceChange balanceChange = new BalanceChange();
			// The reward of one friend point is applied through the balance provider.
			balanceChange.UpdateBalanceChange(Currency.Friend_point, 1);
			ServiceLocator.Instance.GetService<IBalanceProvider>().UpdateBalance(balanceChange);
		}
	}

}
