/*
 * Bus message naming a task and the one condition that changed; TaskPreviewWidget plays an effect
 * only when the task is followed and that condition reports fulfilled.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskConditionFulfilledMessage : MessageBase
    {
        public TaskConditionFulfilledMessage(object sender, ITask task, ICondition condition) : base(sender)
        {
            Task = task;
            ChangedCondition = condition;
        }

        public ITask Task { get; private set; }
        public ICondition ChangedCondition { get; private set; }
    }
}
