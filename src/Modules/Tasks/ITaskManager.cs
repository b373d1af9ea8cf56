/*
 * Manages the player's tasks. It lists the tasks and the daily and regular templates, creates a
 * task from a template id with optional flags, and handles accepting, redeeming, removing,
 * logging, following, read state and push notification reset.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic; 

namespace GalsaNia.Quatatia.Modules.Tasks {
    public interface ITaskManager {
        IEnumerable<ITask> GetTasks();
        IEnumerable<ITaskTemplate> DailyTasks { get; }
        IEnumerable<ITaskTemplate> TaskTemplates { get; }

        ITask GetTaskByTemplateId(MongoId taskTemplateId);
        /// <summary>
        /// Because flags is a params array, callers can pass none or several, for example
        /// AddNewTask(id, TaskFlag.Generated).
        /// </summary>
        ITask AddNewTask(MongoId taskTemplateId, params TaskFlag[] flags);
        void AcceptTask(ITask task);
        void RedeemTask(ITask task);
        void RemoveTask(ITask task);
        void CreateLogEntry(ITask task);
        void ToggleFollowTask(ITask task, bool follow);
        void SetTaskRead(ITask task);

        void ResetTaskPushNotification(ITask task);
    }
}
