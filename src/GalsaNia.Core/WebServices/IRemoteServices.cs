namespace GalsaNia.Core.WebServices
{
    public interface IRemoteServices
    {
        /// <summary>
        /// The configured address of the server's web services.
        /// </summary>
        string EndPoint { get; }

        WebMessage CreateMessage();

        void QueueMessage(IAsyncCall call, WebMessage message);

        /// <summary>
        /// Gives the messages that were given up another try (after the player chose to try again).
        /// </summary>
        void ResetQueueTries();
    }
}
