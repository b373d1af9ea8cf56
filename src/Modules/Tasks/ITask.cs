/*
 * Defines the task model: the states, flags, kinds and providers a task can carry, the callbacks
 * for a finishable task and for progress, and the ITask contract itself. A task holds its own id
 * and the ids of its template and daily template, a set of ICondition objects, accept and redeem
 * info, a challenge expiration time and display texts. JsonProperty binds Provider and
 * DailyTaskTemplateId to snake_case JSON keys. The flag, type and provider enums serialize as
 * member names.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tasks {

    /// <summary>
    /// This enum has no string converter, so Newtonsoft writes it as a number by default.
    /// </summary>
    public enum TaskState {
        Active, Declined, Started, Failed, Redeemed
    }

    /// <summary>
    /// It is written as a member name, so renaming a member changes what is stored and stops old
    /// values from being read.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum TaskFlag {
        Generated,
        Dailymap
    }

    public delegate void TaskFinishable(ITask task);
    /// <summary>
    /// Receives both the task and the condition whose progress changed.
    /// </summary>
    public delegate void TaskProgressChange(ITask task, ICondition condition);

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum TaskType
    {
        Task,
        Challenge,
        ZooLevel
    }
    
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum TaskProvider
    {
        Advisor,
        Mayor,
        Countess,
        Manni,
        Zookeeper,
        Visitor,
        Gardener,
        Photographer,
        Veterinarian,
        Ranger,
        Garbageman,
        PolarExplorer
    }

    public interface ITask {
        MongoId Id { get; }
        MongoId TaskTemplateId { get; }

        [JsonProperty("daily_task_template_id")]
        MongoId DailyTaskTemplateId { get; }

        [JsonProperty("provider_id")]
        TaskProvider Provider { get; }
        IEnumerable<ICondition> Conditions { get; }
        TaskState State { get; }
        IEnumerable<TaskFlag> Flags { get; }
        VOAcceptTaskInfo AcceptInfo { get; }
        VORedeemTaskInfo RedeemInfo { get; }
        TaskType TaskType { get; }
        EpochTime ChallengeExpirationTime { get; }

        /// <summary>
        /// ChangeState accepts any TaskState, and this contract sets no order of transitions.
        /// </summary>
        void ChangeState(TaskState newState);
        void Activate();
        bool MayFulfill();

        string Name { get; }
        string Description { get; }
        string RedeemText { get; }

        bool Follow { get; }
        /// <summary>
        /// Read is the only member of ITask with a setter.
        /// </summary>
        bool Read { get; set; }   
    }
}
