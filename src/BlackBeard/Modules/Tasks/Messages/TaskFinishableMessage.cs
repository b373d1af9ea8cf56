/*
 * Bus message carrying a task that can be finished; TaskHighlightWidget recounts its
 * finishable-task badge on it.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskFinishableMessage : MessageBase
    {
        public TaskFinishableMessage(object sender, ITask task) : base(sender)
        {
            Task = task;
        }

        public ITask Task { get; private set; }
    }
}
