namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Sends web messages and collects them again, answered or failed, until they are received.
    /// </summary>
    public interface IWebMessageQueue
    {
        int Timeout { get; set; }
        int MaxTimeout { get; set; }
        bool DebugSession { get; set; }
        string SessionId { get; set; }

        void Init();
        void Send(WebMessage msg);
        bool HasNewMessages();
        WebMessage Receive();
        void Reset();
    }
}
