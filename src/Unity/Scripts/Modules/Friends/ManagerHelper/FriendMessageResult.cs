namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    /// <summary>
    /// The response type for the invite request local
    /// </summary>
    public enum FriendMessageResult
    {
        /// <summary>
        /// Values are sparse (1, 6, 7). 0 is not a named member, so a default field matches none.
        /// </summary>
        MESSAGE_RESULT_SUCCESS = 1,
        MESSAGE_RESULT_ERROR_SPAM = 6,
        MESSAGE_RESULT_ERROR_DOUBLE = 7
    }
}
