/*
 * Payload-free bus message; both task widgets re-query the task manager on receipt.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TasksReceivedMessage : MessageBase
    {
        public TasksReceivedMessage(object sender) : base(sender)
        {
        }
    }
}
