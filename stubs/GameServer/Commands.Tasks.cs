// Stand-in for the game's server: the batch commands of tasks, achievements, triggers and cutscenes. A task of
// the player (getUser "Tasks") is built from its template of tasks.getTaskData (a daily one from "Daily"); the
// actions of a task, an achievement level or a trigger that change the player's state (money, xp, products, a
// new task) are applied here with the parameters the client sends for them ("action_params", one per action);
// the others (tips, dialogues, cutscenes) happen in the client, which tells of them with their own commands.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Commands
    {
        partial void RegisterTasks()
        {
            _handlers["acceptTask"] = AcceptTask;
            _handlers["declineTask"] = DeclineTask;
            _handlers["redeemTask"] = RedeemTask;
            _handlers["failedTask"] = FailedTask;
            _handlers["setTaskRead"] = SetTaskRead;
            _handlers["createDailyTask"] = CreateDailyTask;
            _handlers["finishUserAchievement"] = FinishUserAchievement;
            _handlers["setTriggerExecuted"] = SetTriggerExecuted;
            _handlers["removeTrigger"] = d => Remember("executed_triggers", (string)d["trigger_id"]);
            _handlers["cutsceneFinished"] = d => Remember("cutscenes_finished", (string)d["cutscene_id"]);
            _handlers["buyChallengeTime"] = BuyChallengeTime;
            _prices["buyChallengeTime"] = d => new JObject { { "price", (int)_state.Constant("challenge_extension_price") }, { "currency", "Premium" } };
        }

        private JArray Tasks
        {
            get
            {
                if (_state.User["Tasks"] == null)
                {
                    _state.User["Tasks"] = new JArray();
                }
                return (JArray)_state.User["Tasks"];
            }
        }

        private JObject Task(JObject data, string key = "task_instance_id")
        {
            string id = (string)data[key];
            return Tasks.OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
        }

        private static bool Generated(JObject task)
        {
            return task["Flags"] != null && task["Flags"].Any(f => (string)f == "Generated");
        }

        private JObject TaskTemplate(string list, string id)
        {
            var data = _state.Template("tasks", "getTaskData");
            var templates = data == null ? null : data[list] as JArray;
            return templates == null ? null : templates.OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
        }

        /// <summary>
        /// A new task of the player, open to accept, as the client builds one from its template (TaskManager.CreateTask).
        /// </summary>
        private JObject NewTask(JObject template, string id, bool daily)
        {
            var task = new JObject
            {
                { "_id", id ?? _state.NewId() },
                { daily ? "daily_task_template_id" : "task_template_id", template["_id"] },
                { "provider_id", template["provider"] },
                { "task_type", template["task_type"] ?? "Task" },
                { "State", "Active" },
                { "Flags", daily ? new JArray("Generated") : new JArray() },
                { "Conditions", template["conditions"].DeepClone() },
                { "accept_info", template["accept_info"].DeepClone() },
                { "redeem_info", template["redeem_info"].DeepClone() }
            };
            if ((string)task["task_type"] == "Challenge" && (int?)template["time_span_minutes"] > 0)
            {
                task["expiration_time"] = _state.Clock() + (int)template["time_span_minutes"] * 60;
            }
            Tasks.Add(task);
            return task;
        }

        private static JObject Open(JObject task, string state)
        {
            return task != null && (string)task["State"] == state ? task : null;
        }

        private JObject AcceptTask(JObject data)
        {
            var task = Open(Task(data), "Active");
            if (task == null)
            {
                return Failed("no task " + data["task_instance_id"] + " to accept");
            }
            Execute(task["accept_info"]["actions"], data["action_params"]);
            task["State"] = "Started";
            return Done();
        }

        /// <summary>
        /// A task the player declines is gone.
        /// </summary>
        private JObject DeclineTask(JObject data)
        {
            var task = Open(Task(data), "Active");
            if (task == null || !Generated(task))
            {
                return Failed("no generated task " + data["task_instance_id"] + " to decline");
            }
            task.Remove();
            return Done();
        }

        /// <summary>
        /// The task's reward is granted; a generated task is gone then, another stays as redeemed.
        /// </summary>
        private JObject RedeemTask(JObject data)
        {
            var task = Open(Task(data), "Started");
            if (task == null)
            {
                return Failed("no started task " + data["task_instance_id"] + " to redeem");
            }
            Execute(task["redeem_info"]["actions"], data["action_params"]);
            if (Generated(task))
            {
                task.Remove();
            }
            else
            {
                task["State"] = "Redeemed";
            }
            return Done();
        }

        /// <summary>
        /// A challenge whose time has run out has failed and is gone.
        /// </summary>
        private JObject FailedTask(JObject data)
        {
            var task = Open(Task(data), "Started");
            if (task == null || task["expiration_time"] == null || (long)task["expiration_time"] > _state.Clock())
            {
                return Failed("no expired challenge " + data["task_instance_id"]);
            }
            task.Remove();
            return Done();
        }

        /// <summary>
        /// A started challenge not yet run out gets eight hours more (ExtendTimeRequest.EXTEND_SECONDS), for the
        /// constant challenge_extension_price in premium.
        /// </summary>
        private JObject BuyChallengeTime(JObject data)
        {
            var task = Open(Task(data), "Started");
            if (task == null || task["expiration_time"] == null || (long)task["expiration_time"] <= CommandTime(data))
            {
                return Failed("no running challenge " + data["task_instance_id"]);
            }
            task["expiration_time"] = (long)task["expiration_time"] + 8 * 60 * 60;
            return Done();
        }

        /// <summary>
        /// A task the player has seen is read; a read mark on a task the player no longer holds (declined as its
        /// popup closed) changes nothing.
        /// </summary>
        private JObject SetTaskRead(JObject data)
        {
            var task = Task(data, "task_id");
            if (task != null)
            {
                task["Read"] = true;
            }
            return Done();
        }

        /// <summary>
        /// Hands out the daily task of the template asked for; answered as the list of new tasks.
        /// </summary>
        private JObject CreateDailyTask(JObject data)
        {
            var template = TaskTemplate("Daily", (string)data["task_id"]);
            if (template == null)
            {
                return Failed("unknown daily task " + data["task_id"]);
            }
            return new JObject { { "success", true }, { "data", new JArray(NewTask(template, null, true).DeepClone()) } };
        }

        /// <summary>
        /// The daily tasks of a simulation: when the day has changed since the last one, the day's daily task (the
        /// templates in turn), unless the player holds it still.
        /// </summary>
        private JArray DailyTasks(long previous, long next)
        {
            var data = _state.Template("tasks", "getTaskData");
            var templates = data == null ? null : data["Daily"] as JArray;
            if (previous / 86400 == next / 86400 || templates == null || templates.Count == 0)
            {
                return new JArray();
            }
            var template = (JObject)templates[(int)(next / 86400 % templates.Count)];
            if (Tasks.Any(t => (string)t["daily_task_template_id"] == (string)template["_id"] && ((string)t["State"] == "Active" || (string)t["State"] == "Started")))
            {
                return new JArray();
            }
            return new JArray(NewTask(template, null, true).DeepClone());
        }

        /// <summary>
        /// The player has reached the next level of an achievement (achievement_progress holds the last level
        /// reached): its actions are the reward.
        /// </summary>
        private JObject FinishUserAchievement(JObject data)
        {
            string id = (string)data["achievement_id"];
            int level = (int)data["level"];
            var achievements = _state.Template("achievements", "getAchievements");
            var template = achievements == null ? null : achievements["Achievements"].OfType<JObject>().FirstOrDefault(a => (string)a["_id"] == id);
            if (template == null || level >= template["achievement_levels"].Count())
            {
                return Failed("no level " + level + " of achievement " + id);
            }
            if (_state.User["achievement_progress"] == null)
            {
                _state.User["achievement_progress"] = new JArray();
            }
            var progress = _state.User["achievement_progress"].OfType<JObject>().FirstOrDefault(p => (string)p["_id"] == id);
            int reached = progress == null ? -1 : (int)progress["Level"];
            if (level != reached + 1)
            {
                return Failed("level " + level + " of achievement " + id + " does not follow " + reached);
            }
            Execute(template["achievement_levels"][level]["actions"], data["action_params"]);
            if (progress == null)
            {
                ((JArray)_state.User["achievement_progress"]).Add(new JObject { { "_id", id }, { "Level", level } });
            }
            else
            {
                progress["Level"] = level;
            }
            return Done();
        }

        /// <summary>
        /// A trigger's conditions are met: its actions are applied and it is executed (a repeating one may be again).
        /// </summary>
        private JObject SetTriggerExecuted(JObject data)
        {
            string id = (string)data["trigger_id"];
            var triggers = _state.Template("triggers", "getTriggers") as JArray;
            var trigger = triggers == null ? null : triggers.OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
            var executed = _state.User["executed_triggers"];
            if (trigger == null || ((bool?)trigger["repeating"] != true && executed != null && executed.Any(t => (string)t == id)))
            {
                return Failed("no trigger " + id + " to execute");
            }
            Execute(trigger["actions"], data["action_params"]);
            return Remember("executed_triggers", id);
        }

        /// <summary>
        /// Applies the actions that change the player's state, each with its parameters from the client: the rewards
        /// (GrantRewards), a new task, the zoo level, an animal's need due now (Commands.Animals.cs).
        /// </summary>
        private void Execute(JToken actions, JToken parameters)
        {
            GrantRewards(actions, parameters);
            int index = 0;
            foreach (JObject action in actions ?? new JArray())
            {
                var actionParams = parameters is JArray list && index < list.Count ? list[index] as JObject : null;
                index++;
                switch ((string)action["type"])
                {
                    case "CreateTaskAction":
                    case "CreateTaskAndAcceptAction":
                        var template = TaskTemplate("Templates", (string)action["task_template_id"]);
                        if (template == null)
                        {
                            throw new ArgumentException("unknown task template " + action["task_template_id"]);
                        }
                        NewTask(template, actionParams == null ? null : (string)actionParams["instance_id"], false);
                        break;
                    case "IncreaseZooLevelAction":
                        _state.User["zoo_level"] = action["new_zoo_level"];
                        break;
                    case "ActivateNeedAction":
                        ActivateNeed((string)action["animal_id"], (string)action["need_type"]);
                        break;
                }
            }
        }
    }
}
