using GalsaNia.Core.Messages;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Published while the server does not answer in time (ConnectionEstablished false) and once it answers
    /// again (true).
    /// </summary>
    public class ServerTimeOutMessage : MessageBase
    {
        public ServerTimeOutMessage(object sender, bool connectionEstablished = false)
            : base(sender)
        {
            ConnectionEstablished = connectionEstablished;
        }

        public bool ConnectionEstablished { get; private set; }
    }
}
