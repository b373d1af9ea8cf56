/*
 * Describes a task template. Its conditions stay raw JArray JSON, whereas ITask exposes parsed
 * ICondition objects. It also carries accept and redeem info, a time span in minutes, a type and a
 * provider.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Tasks {
    public interface ITaskTemplate {
        MongoId Id { get; }
        JArray Conditions { get; }
        VOAcceptTaskInfo AcceptInfo { get; }
        VORedeemTaskInfo RedeemInfo { get; }

        int TimeSpanMinutes { get; }

        TaskType TaskType { get; }
        TaskProvider Provider { get; }

    }
}
