using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends.FriendGifts
{
    /// <summary>
    /// Friend Gifts Manager.
    /// </summary>
    public interface IFriendGiftsManager
    {
        /// <summary>
        /// Get Friend Gifts
        /// </summary>
        /// <param name="level">User Level</param>
        /// <returns>list of gifs</returns>
        string[] RollFriendGifts(int level);

        /// <summary>
        /// Adds the new gift selection.
        /// </summary>
        /// <param name="gift">The gift.</param>
        void AddNewGiftSelection(VOFriendGiftSelection gift);

        /// <summary>
        /// Chooses the friend gift.
        /// </summary>
        /// <param name="selection">The selection.</param>
        /// <param name="productId">The product identifier.</param>
        void ChooseFriendGift(VOFriendGiftSelection selection, string productId);

        /// <summary>
        /// Collects the friend gifts.
        /// </summary>
        /// <param name="productIds">The product ids.</param>
        void CollectFriendGifts(IEnumerable<VOFriendGiftList> productIds);

        /// <summary>Checks Gift State of a specific friend</summary>
        /// <param name="friend">friend to be checked</param>
        /// <returns>true if friend has non collected gifts</returns>
        bool FriendHasGift(IFriend friend);

        /// <summary>Collects all gifts for a specific friend</summary>
        /// <param name="friend">friend whose gift should be collected</param>
        void CollectGiftsOfFriend(IFriend friend);
    }
}
