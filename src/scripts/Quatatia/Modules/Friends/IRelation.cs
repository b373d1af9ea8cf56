using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// Interface that defines a relation to a friend.
    /// </summary>
    public interface IRelation
    {
        /// <summary>Gets or sets the database identifier.</summary>
        /// <value>The database identifier.</value>
        MongoId _id { get; set; }

        /// <summary>Gets the identifier.</summary>
        /// <value>The identifier.</value>
        string Id { get; }

        /// <summary>Gets the friends.</summary>
        /// <value>The friends.</value>
        List<VORelationInfo> Friends { get; }

        /// <summary>The xp gain.</summary>
        /// <value>The xp.</value>
        int Xp { get; }

        /// <summary>The date the friendship was created</summary>
        /// <value>creation date.</value>
        EpochTime Created { get; }

        /// <summary>
        /// Gets the current state of a friend.
        /// </summary>
        /// <param name="friendId">The friend identifier.</param>
        /// <returns> The current friend state.</returns>
        FriendState GetCurrentState(MongoId friendId);

        /// <summary>
        /// Tells whether the given friend has been helped.
        /// </summary>
        /// <param name="friendId">The friend identifier.</param>
        /// <returns>Whether the friend has been helped or not.</returns>
        bool HelpedFriend(MongoId friendId);

        /// <summary>
        /// Tells whether the collectible of a given friend has been collected
        /// </summary>
        /// <param name="friendId">Friends id</param>
        bool FriendHelped(MongoId friendId);

        /// <summary>
        /// Returns the collected date.
        /// </summary>
        /// <param name="friendId">The friend Id.</param>
        /// <returns>The date the factors was collected.</returns>
        EpochTime FriendHelpedDate(MongoId friendId);
    }
}
