/*
 * Data object that Newtonsoft.Json fills from the server's user payload, covering balance,
 * warehouse, tasks, level, friends, breeding, events and ad data. Properties without a
 * JsonProperty attribute are matched by their C# name, case-insensitively. No property has an
 * initializer, so arrays, lists and dictionaries stay null when their key is absent, and readers
 * must check for that. The same object also serves as IUser and IUserFriendsInfo.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Friends.FriendGifts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.LoginReward;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.RewardCalendar;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Payment.SpecialOffers;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.DataTransfer
{
	public class GetUserResponse : IUser, IUserFriendsInfo
	{
		//From server
		[JsonProperty("_id")]
		public MongoId Id { get; set; }

		public UserRole Role { get; set; }

		[JsonProperty("login")]
		public string Username { get; set; }

		public Dictionary<string, int> Balance { get; set; }

		public Settings Settings { get; set; }

		public VOUserProduct[] Warehouse { get; set; }

		public Dictionary<string, float> Statistics { get; set; }

		[JsonProperty("systemlog")]
		public Entry[] Systemlog { get; set; }

		public Task[] Tasks { get; set; }

		[JsonProperty("unlocked_objects")]
		public UnlockableFeature[] UnlockedObjects { get; set; }

		[JsonProperty("current_xp")]
		public long CurrentXp { get; set; }

		[JsonProperty("current_level")]
		public int CurrentLevel { get; set; }

		/// <summary>
		/// Explicit implementation returns the same Settings object through IUser as ISettings.
		/// JsonIgnore stops the serializer from treating it as a second settings field.
		/// </summary>
		[JsonIgnore]
		ISettings IUser.Settings
		{
			get
			{
				return Settings;
			}
		}

		[JsonProperty("friend_buff_active_time")]
		public EpochTime FriendBuffActiveTime { get; set; }

		[JsonProperty("max_friends")]
		public int MaxFriendSlots { get; set; }

		[JsonProperty("known_tips")]
		public string[] KnownTips { get; set; }

		[JsonProperty("special_offers")]
		public List<VOSpecialOffer> SpecialOffers { get; set; }

		[JsonProperty("random_seed")]
		public int RandomSeed { get; set; }

		[JsonProperty("pending_friend_gifts")]
		public List<VOFriendGiftSelection> PendingFriendGifts { get; set; }

		[JsonProperty("breeding_slots")]
		public VOBreedingSlot[] BreedingSlots { get; set; }

		[JsonProperty("achievement_progress")]
		public VOUserAchievementProgress[] AchievementProgress { get; set; }

		public VOAvatar Avatar { get; set; }
		
		[JsonProperty("calendar")]
		public VORewardCalendarData RewardCalendar { get; set; }
		
		[JsonProperty("login_reward")]
		public VOLoginRewardData LoginReward { get; set; }

		public VOBooster[] Boosters { get; set; }

		[JsonProperty("tutorial_finished")]
		public bool TutorialFinished { get; set; }

		[JsonProperty("dialogues_finished")]
		public string[] FinishedDialogues { get; set; }

		[JsonProperty("cutscenes_finished")]
		public string[] FinishedCutscenes { get; set; }

		[JsonProperty("support_id")]
		public string SupportId { get; set; }

		[JsonProperty("zoo_level")]
		public int ZooLevel { get; set; }

		[JsonProperty("payment_id")]
		public long PaymentId { get; set; }

		[JsonProperty("executed_triggers")]
		public List<string> ExecutedTriggers { get; set; }

		[JsonProperty("unlocked_payment_packages")]
		public List<VOPaymentPackage> UnlockedPaymentPackages { get; set; }

		public List<VOUserEvent> Events { get; set; }

		[JsonProperty("event_shop")]
		public List<VOEventReward> EventShop { get; set; }

		[JsonProperty("video_ads")]
		public List<EpochTime> VideoAds { get; set; }

		[JsonProperty("video_ad_points")]
		public int VideoAdPoints { get; set; }
	}
}
