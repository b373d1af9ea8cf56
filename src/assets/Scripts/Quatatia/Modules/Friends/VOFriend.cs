/*
 * Friend profile data read from JSON: name, avatar, level, xp and several park and animal counts.
 * State, InviteId, FriendLevel and CurrentFriendLevelXp are derived from the attached VORelation,
 * so Relation must be set before they are read. The file also holds the friend suggestion shape
 * and its avatar setting.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Avatar;

namespace GalsaNia.Quatatia.Modules.Friends {
    public class VOFriend : IFriend {

        public VOFriend() {
        }
		
		public MongoId _id { get; set; }
        
        public String Id { get { return _id.Value; } }

        /// <summary>
        /// Passes this friend's own id, so the relation treats the other entry as the current user.
        /// </summary>
        public FriendState State { get { return Relation.GetCurrentState((MongoId)Id); } }
		
		public String Note { get; set; }
		
        [JsonProperty("login")]
        public String Name { get; set; }
        
        [JsonProperty("avatar_id")]
        public String AvatarId { get; set; }

        [JsonProperty("current_level")]
        public int Level { get; set; }

        [JsonProperty("current_xp")]
        public Int64 Xp { get; set; }

        [JsonProperty("extension_count")]
        public int FriendExtensions { get; set; }

        [JsonProperty("distinct_animals")]
        public int DistinctAnimals { get; set; }

        [JsonProperty("animal_template_count")]
        public int AnimalTemplateCount { get; set; }

        [JsonProperty("user_achievement_count")]
        public int UserAchievementCount { get; set; }

        [JsonProperty("achievements_count")]
        public int AchievementTemplateCount { get; set; }

        [JsonProperty("animal_babies")]
        public int AnimalBabyCount { get; set; }

        [JsonProperty("level_10_animals")]
        public int Level10AnimalCount { get; set; }
        
        public DateTime Created { get; set; }
        
        public VORelation Relation { get; set; }
        
        public String InviteId { get { return Relation.Id; } }

        public VOAvatar Avatar { get; set; }
        
        /// <summary>
        /// FriendLevel is floor(sqrt(Xp) / 10). For example, Xp 2500 gives sqrt 50 and level 5,
        /// while Xp 399 gives about 19.97, then 1.997, and level 1.
        /// </summary>
        public int FriendLevel { get {
            return Mathf.FloorToInt(Mathf.Sqrt(Relation.Xp) / 10);
        } }

        /// <summary>
        /// The inverse of FriendLevel: (level × 10)². For example, level 5 needs 2500 xp, and
        /// FriendLevel of 2500 is again 5.
        /// </summary>
        public int GetXpForLevel (int level) {
            return (int)Mathf.Pow (level * 10, 2);
        }

        public int CurrentFriendLevelXp { get { return Relation.Xp; } }

        [JsonProperty("employee_count")]
        public int EmployeeCount { get; set; }
        /// <summary>
        /// JobsSum returns EmployeeCount unchanged.
        /// </summary>
        public int JobsSum { get { return EmployeeCount; } }

    }
	
	public class VOFriendSuggestion {
		
		/// <summary>
		/// The suggestion id is read from the "_id" JSON key.
		/// </summary>
		[JsonProperty("_id")]
        public MongoId Id { get; set; }
		
        [JsonProperty("login")]
		public String Name { get; set; }
		
        [JsonProperty("current_level")]
		public int Level { get; set; }
		
		public FriendSuggestionSettings Settings { get; set; }
		
	}
	
	public class FriendSuggestionSettings {
		
		[JsonProperty("avatar_id")]
		public String AvatarId { get; set; }
		
	}
}
