using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Avatar;
namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// Interface that defines a friend.
    /// </summary>
    public interface IFriend
    {
        /// <summary>
        /// The id of the friend.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets or sets the note.
        /// </summary>
        /// <value>
        /// The note.
        /// </value>
        string Note { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>
        /// The level.
        /// </value>
        int Level { get; }

        /// <summary>
        /// Gets the Xp.
        /// </summary>
        long Xp { get; }

        /// <summary>
        /// Gets the total number of furnitures on behalf of all extensions.
        /// </summary>
        /// <value>
        /// The number of friend extensions.
        /// </value>
        int FriendExtensions { get; }

        /// <summary>
        /// Gets the number of distinct animals in this park.
        /// </summary>
        /// <value>
        /// The number of distinct animals.
        /// </value>
        int DistinctAnimals { get; }

        /// <summary>
        /// Gets the number of animals with level 10 in this park.
        /// </summary>
        /// <value>
        /// The number animals with level10.
        /// </value>
        int Level10AnimalCount { get; }

        /// <summary>
        /// Gets the number of baby animals in this park.
        /// </summary>
        /// <value>
        /// The number baby animals.
        /// </value>
        int AnimalBabyCount { get; }

        /// <summary>
        /// Gets or sets the animal template count.
        /// </summary>
        /// <value>
        /// The animal template count.
        /// </value>
        int AnimalTemplateCount { get; set; }

        /// <summary>
        /// Gets or sets the user achievement count.
        /// </summary>
        /// <value>
        /// The user achievement count.
        /// </value>
        int UserAchievementCount { get; set; }

        /// <summary>
        /// Gets or sets the achievement template count.
        /// </summary>
        /// <value>
        /// The achievement template count.
        /// </value>
        int AchievementTemplateCount { get; set; }

        /// <summary>
        /// The current relation status.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        FriendState State { get; }

        /// <summary>
        /// The avatar Id.
        /// </summary>
        /// <value>
        /// The avatar id.
        /// </value>
        string AvatarId { get; }

        /// <summary>
        /// The invite id (if the friend was invited to the game).
        /// </summary>
        string InviteId { get; }

        /// <summary>
        /// Current friend level
        /// </summary>
        int FriendLevel { get; }

        /// <summary>
        /// Returns total xp for a level (not only the difference to last level)
        /// </summary>
        /// <param name="level"> Friend level </param>
        /// <returns> total Xp for given level</returns>
        int GetXpForLevel(int level);

        /// <summary>
        /// Returns current friend Xp but without includig all Xp of previous levels
        /// </summary>
        int CurrentFriendLevelXp { get; }

        /// <summary>
        /// number of Gifts ready to be collected 
        /// </summary>
        int JobsSum { get; }
        /// <summary>
        /// Returns the relation.
        /// </summary>
        /// <value>
        /// The relation.
        /// </value>
        VORelation Relation { get; }

        /// <summary>
        /// Gets the avatar.
        /// </summary>
        /// <value>
        /// The avatar.
        /// </value>
        VOAvatar Avatar { get; }
    }
}
