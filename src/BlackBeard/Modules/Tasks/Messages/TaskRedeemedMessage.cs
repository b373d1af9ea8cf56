/*
 * Bus message carrying a redeemed task; TaskHighlightWidget recounts finishable tasks when it
 * arrives.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskRedeemedMessage : MessageBase
    {
        public TaskRedeemedMessage(object sender, ITask task) : base(sender)
        {
            Task = task;
        }

        public ITask Task { get; private set; }
    }
}
