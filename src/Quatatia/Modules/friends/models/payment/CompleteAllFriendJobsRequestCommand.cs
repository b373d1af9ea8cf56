/*
 * Paid request that completes jobs for several friends in one instant batch. After the base
 * payment step it grants XP for every friend helped, credits that many friend points, stamps the
 * job-done date on each friend's relation entries and raises the friends_helped statistic.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Payment {
    public class CompleteAllFriendJobsRequestCommand : BasePaymentRequest<CompleteAllFriendJobsRequestCommand> {
        public const string BUY_OPTION = "complete_all_friend_jobs";
        private List<IFriend> _friends;
        private int _friendsHelped;

        public CompleteAllFriendJobsRequestCommand(List<IFriend> friends, IBasePrice price, uint amount) : base(price,
            amount) {
            _friends = friends;
            _batchType = BatchType.Instant;
            // The purchase amount doubles as the number of friends helped, so it scales the XP,
            // the points and the statistic alike.
            _friendsHelped = (int) amount;
        }

        protected override void ExecuteCommand() {
            base.ExecuteCommand();
            var userLevelProvider = ServiceLocator.Instance.GetService<IUserLevelProvider>();
            // The XP per friend is floor(base + increase × (level − 1)). With base 10, increase 2
            // and level 4 that gives 16, and for 3 friends 48.
            var xpReward = (int)Math.Floor(
                Const.Get("friend_help_xp_base")
                 + Const.Get("friend_help_xp_increase") * (userLevelProvider.Level.Level - 1));

            xpReward *= _friendsHelped; 
            ServiceLocator.Instance.GetService<IUserLevelProvider>()
                .GrantXp(xpReward, Vector3.zero);
            
            
            var balanceUpdate = new BalanceChange();
            balanceUpdate.UpdateBalanceChange(Currency.Friend_point, _friendsHelped);
            ServiceLocator.Instance.GetService<IBalanceProvider>().UpdateBalance(balanceUpdate);

            foreach (var friend in _friends) {
                foreach (var info in friend.Relation.Friends) {
                    // Entries whose UserId is the friend's own id are skipped, and every other
                    // entry is stamped with the current time.
                    if (info.UserId != friend.Id) {
                        info.JobDoneDate = EpochTime.NOW();
                    }
                }
            }
            _statistics.IncrementStat("friends_helped", _friendsHelped);
        }
        
        protected override void AddTransferData(Dictionary<string, object> data) {
            base.AddTransferData(data);
        }

        public override string CommandName {
            get { return "completeAllFriendJobs"; }
        }
    }
}
