/*
 * Bus message carrying a failed task; TaskPreviewWidget rebuilds its followed-condition list when
 * one arrives.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskFailedMessage :  MessageBase
    {
        public TaskFailedMessage(object sender, ITask task) : base(sender)
        {
            Task = task;
        }

        public ITask Task { get; private set; }
    }
}
