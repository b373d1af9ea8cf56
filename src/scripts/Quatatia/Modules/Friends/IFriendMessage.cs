/*
 * A friend message: the sender's id, the epoch time it was created, and its text.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// Interface for a FriendMessage
    /// </summary>
    public interface IFriendMessage
    {
        MongoId Sender { get; }
        EpochTime Created { get; }
        string Message { get; }
    }
}
