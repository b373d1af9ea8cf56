/*
 * Paid request that completes one friend's jobs in an instant batch. It marks the subject as paid,
 * grants level-scaled XP, stamps the relation's job-done dates, credits one friend point and
 * raises the friends_helped statistic by one.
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

namespace GalsaNia.Quatatia.Modules.Friends.Payment.Commands {
    public class CompleteFriendJobsRequest : BasePaymentRequest<CompleteFriendJobsRequest> {
        public const string BUY_OPTION = "complete_friend_jobs";
        private IFriend _friend;
        private IFriendsUiSubject _subject;
        public CompleteFriendJobsRequest(IFriendsUiSubject subject, IBasePrice price) : base(price, 1) {
            _subject = subject;
            _friend = subject.Friend;
            _batchType = BatchType.Instant;
        }

        protected override void ExecuteCommand() {
            base.ExecuteCommand();
            // This flag makes FriendVisitManager.OnFriendJobDone skip FriendJobDoneCommand and the
            // collected-point fetch, so the reward is not granted twice.
            _subject.PayedJobsDone = true;
            var userLevelProvider = ServiceLocator.Instance.GetService<IUserLevelProvider>();
            // Same formula as the all-friends request, but for a single friend. At level 1 the
            // reward is floor(base), with no increase added.
            int xpReward = (int)Math.Floor(
                Const.Get("friend_help_xp_base")
                 + Const.Get("friend_help_xp_increase") * (userLevelProvider.Level.Level - 1));

            userLevelProvider.GrantXp(xpReward, Vector3.zero);

            // Entries for the friend's own id are skipped, and all other entries are stamped with
            // the current time.
            foreach (var info in _friend.Relation.Friends) {
                if (info.UserId != _friend.Id) {
                    info.JobDoneDate = EpochTime.NOW();
                }
            }

            var balanceUpdate = new BalanceChange();
            balanceUpdate.UpdateBalanceChange(Currency.Friend_point, 1);
            ServiceLocator.Instance.GetService<IBalanceProvider>().UpdateBalance(balanceUpdate);
            
            _statistics.IncrementStat("friends_helped", 1);
        }

        /// <summary>
        /// Besides the base payment data, the request sends the friend's id and a jobs_done count
        /// fixed at 1.
        /// </summary>
        protected override void AddTransferData(Dictionary<string, object> data) {
            base.AddTransferData(data);
            data.Add("friend_id", _friend.Id);
            data.Add("jobs_done", 1);
        }


        public override string CommandName {
            get { return "completeFriendJobs"; }
        }
    }
}
