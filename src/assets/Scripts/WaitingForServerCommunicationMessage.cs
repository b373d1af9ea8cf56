/*
 * Bus message telling whether a server request is still pending; UniWebMessageQueue sends true
 * after 5 seconds and false when the request ends.
 */
using GalsaNia.Core.Messages;

internal class WaitingForServerCommunicationMessage : MessageBase
{
    public WaitingForServerCommunicationMessage(object sender, bool waiting) : base(sender)
    {
        Waiting = waiting;
    }

    public bool Waiting { get; private set; }
}
