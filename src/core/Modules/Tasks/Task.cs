using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    /// <summary>
    /// A data class that represents the database template of a task.
    ///
    /// It is also used in combination with tasks by individuals in the client
    /// to receive the update events on the state within the task.
    /// </summary>
    public class Task : ITask
    {
        #region Variables

        private static IMessageBus _messageBus;
        
        #endregion

        #region Events

        public event TaskProgressChange OnProgressed;
        public event TaskProgressChange OnConditionFulfilled;

        public event TaskFinishable OnFinishable;
        #endregion

        #region Properties

        [JsonProperty("_id")] 
        public MongoId Id { get; set; }

        [JsonProperty("task_template_id")]
        public MongoId TaskTemplateId { get; set; }

        [JsonProperty("daily_task_template_id")]
        public MongoId DailyTaskTemplateId { get; set; }

        [JsonProperty("provider_id")] 
        public TaskProvider Provider { get; set; }

        /// <summary>
        /// The current state of the task.
        /// </summary>
        public TaskState State { get; set; }    
        
        /// <summary>
        /// The flags of the task.
        /// </summary>
        public TaskFlag[] Flags { get; set; }

        [JsonProperty("accept_info")] 
        public VOAcceptTaskInfo AcceptInfo { get; set; }

        [JsonProperty("redeem_info")] 
        public VORedeemTaskInfo RedeemInfo { get; set; }

        [JsonProperty("task_type")] 
        public TaskType TaskType { get; set; }

        [JsonProperty("expiration_time")] 
        public EpochTime ChallengeExpirationTime { get; set; }

        /// <summary>
        /// Flag if a task is already followed by the player
        /// </summary>
        public bool Follow { get; set; }
        
        /// <summary>
        /// Flag if this is a notification for the player
        /// </summary>
        public bool Read { get; set; }

        public String Name {
            get {
                var nameId = string.Empty;
                // TaskTemplateId takes precedence over DailyTaskTemplateId. For id 42 the key is
                // "task_42_name", otherwise "daily_task_42_name".
                if (TaskTemplateId != null)
                {
                    nameId = "task_" + TaskTemplateId;
                }
                else
                {
                    nameId = "daily_task_" + DailyTaskTemplateId;
                }
                return Loca.Get(nameId + "_name");
            }
        }

        public String Description  {
            get {
                var nameId = string.Empty;
                // Uses the same key prefix rule as Name, with the "_description" suffix.
                if (TaskTemplateId != null)
                {
                     nameId = "task_" + TaskTemplateId;
                }
                else
                {
                    nameId = "daily_task_" + DailyTaskTemplateId;
                }
                return Loca.Get(nameId + "_description");
            }
        }

        public String RedeemText  {
            get {
                var nameId = string.Empty;
                // Uses the same key prefix rule as Name, with the "_redeem_text" suffix.
                if (TaskTemplateId != null)
                {
                     nameId = "task_" + TaskTemplateId;
                }
                else
                {
                    nameId = "daily_task_" + DailyTaskTemplateId;
                }
                return Loca.Get(nameId + "_redeem_text");
            }
        }

        VOCondition[] _conditions;
        
        /// <summary>
        /// The conditions that need to be fulfilled before the task can
        /// be set into a user to redeemable state.
        /// </summary>
        public VOCondition[] Conditions {
            get {
                return _conditions;
            }
            set {
                if(_conditions != null) {
                    foreach(var condition in _conditions) {
                        condition.OnProgressChanged -= OnConditionProgressed;
                        condition.OnFullfilled -= OnFulfilled;
                    }
                }
                // Handlers on the previous array are removed before it is replaced, so old
                // conditions stop raising events on this task. Assigning the same array again does
                // not double the subscriptions.
                _conditions = value;
                if(_conditions != null) {
                    foreach(var condition in _conditions) {
                        condition.OnProgressChanged += OnConditionProgressed;
                        condition.OnFullfilled += OnFulfilled;
                    }
                }
            } 
        }
        #endregion
        /// <summary>
        /// Called when this task has reached a fulfilled condition.
        /// </summary>
        void OnFulfilled(ICondition sender)
        {
            if (OnConditionFulfilled != null) { OnConditionFulfilled(this, sender); }
            // OnConditionFulfilled is raised for every fulfilled condition, but OnFinishable is
            // raised only once all conditions report Fulfilled.
            if (OnFinishable != null && MayFulfill()) { OnFinishable(this); }
        }

        /// <summary>
        /// Called when some condition has changed it's progress.
        /// </summary>
        void OnConditionProgressed(ICondition condition)
        {
            if (OnProgressed != null)
            {
                OnProgressed(this, condition);
            }
        }

        /// <summary>
        /// Implement the Condition access point from ITask
        /// </summary>
        IEnumerable<ICondition> ITask.Conditions {
            get {
                // Hands out the backing array itself, so callers see later changes to its
                // elements.
                return _conditions;
            }
        }

        IEnumerable<TaskFlag> ITask.Flags { get { return Flags; } }

        /// <summary>
        /// Changes the state of this Task and activates or deactivates
        /// its conditions accordingly.
        /// </summary>
        /// <param name="newState">The new state of this Task.</param>
        public void ChangeState(TaskState newState)
        {
            // Setting the current state again does nothing, so Started conditions are never
            // registered twice through this method.
            if (State != newState)
            {
                State = newState;
                if (State == TaskState.Started)
                {
                    ActivateConditions();
                }
                else
                {
                    // Every state other than Started deregisters the conditions, not only finished
                    // ones.
                    DeactivateConditions();
                }
            }
        }

        /// <summary>
        /// Activate the Conditions without ChangeState. 
        /// </summary>
        public void Activate()
        {
            // ChangeState skips a task whose State is already Started, for example one just
            // deserialized. This registers its conditions without a state change.
            if(_conditions == null) { return; }
            if (State == TaskState.Started)
            {
                ActivateConditions();
            }
        }

        void ActivateConditions()
        {
            if (_conditions == null) { return; }
            foreach (var condition in _conditions)
            {
                condition.Register();
            }
        }

        void DeactivateConditions()
        {
            if (_conditions == null) { return; }
            foreach (var condition in _conditions)
            {
                condition.DeRegister();
            }
        }

        /// <summary>
        /// May the Task be fulfilled?
        /// 
        /// It will return true if all conditions are met. 
        /// </summary>
        public bool MayFulfill()
        {
            // Conditions must be set before this is called, since All on a null array throws. An
            // empty array counts as fulfilled.
            return _conditions.All((VOCondition c) => { return c.Fulfilled; });
        }

        static IMessageBus MessageBus {
            get {
                // Resolved on first access and then shared by all Task instances.
                if (_messageBus == null) {
                    _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
                }
                return _messageBus;
            }
        }
    }
}
