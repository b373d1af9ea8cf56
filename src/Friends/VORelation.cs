/*
 * Holds one friendship record shared by two users: a list of per-user entries, each with a user
 * id, a state and a last job date, plus the relation's shared Xp and its created and deleted
 * times. Every query takes a friend id and splits Friends into that friend's entry and the first
 * entry with a different id, which counts as the current user's side. GetCurrentState merges the
 * two entry states into one state. The helper checks report whether either side's JobDoneDate
 * falls on today.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends {

    public class VORelationInfo {

        public VORelationInfo() {
        }

        [JsonProperty("user_id")]
        public MongoId UserId { get; set; }

        public FriendState State { get; set; }

        [JsonProperty("job_done_date")]
        public EpochTime JobDoneDate { get; set; }
    }


    /// <summary>
    /// The Friends list must hold an entry for the friend id and at least one other entry, or the
    /// queries below throw.
    /// </summary>
    public class VORelation : IRelation {
        
        public VORelation() {
        }

		public MongoId _id { get; set; }
        
        public String Id { get {return _id.Value; } }
        
        public List<VORelationInfo> Friends { get; set; }

        public int Xp { get; set; }

        public EpochTime Created { get; set; }

        public EpochTime Deleted { get; set; }
        

        public FriendState GetCurrentState(MongoId friendId) {
            // First throws InvalidOperationException when no entry matches. If there are more than
            // two entries, the first non-matching one is taken as the user.
            var user = Friends.First(e => e.UserId != (string)friendId);
            var friend = Friends.First(e => e.UserId == (string)friendId);

            // Order matters here. Accepted needs both sides, and Deleted on either side wins over
            // any invitation. For example, user Deleted with friend FriendInvited gives Deleted,
            // while user FriendInvited with friend Accepted gives FriendInvited.
            if (user.State == FriendState.Accepted && friend.State == FriendState.Accepted) {
                return FriendState.Accepted;
            }

            if (user.State == FriendState.Deleted || friend.State == FriendState.Deleted) {
                return FriendState.Deleted;
            }

            if (user.State == FriendState.FriendInvited) {
                return FriendState.FriendInvited;
            }

            // An invite recorded on the friend's entry is reported as UserInvited.
            if (friend.State == FriendState.FriendInvited) {
                return FriendState.UserInvited;
            }

            // Any pair not matched above is reported as Deleted.
            return FriendState.Deleted;
        }

        public Boolean HelpedFriend(MongoId friendId) {
            var user = Friends.First(e => e.UserId != (string)friendId);

            // The null check comes first, so DateTime is never read from a missing date; a null
            // date means not helped.
            return user.JobDoneDate != null && user.JobDoneDate.DateTime.DateEqualsToday(true);
        }

        public Boolean FriendHelped(MongoId friendId) {
            var friend = Friends.First(e => e.UserId == (string)friendId);

            return friend.JobDoneDate != null && friend.JobDoneDate.DateTime.DateEqualsToday(true);
        }
        
        public EpochTime FriendHelpedDate(MongoId friendId) {
            var friend = Friends.First(e => e.UserId == (string)friendId);

            // Returns the raw date, which may be null.
            return friend.JobDoneDate;
        }
    }
}
