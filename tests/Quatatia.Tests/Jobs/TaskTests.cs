using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Achievements.Notifications;
using GalsaNia.Quatatia.Modules.Cutscenes;
using GalsaNia.Quatatia.Modules.Dialogues.Scripts;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Preview;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.WebServices.Batches;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 9 and 10 from the start: the player's tasks (the advisor's oak tree task, a visitor's generated task, the
    /// mayor's challenge that ran out while the player was away, a daily task), with their popups, dialogues, the
    /// task window, the tip and the cutscene a trigger brings; the decorator achievement and a trigger, raised by
    /// building benches.
    /// </summary>
    [Collection("Engine loop")]
    public class TaskTests : IClassFixture<GameStart>
    {
        // the tasks whose failure a popup has told (the start's are closed by whichever test comes first)
        private static readonly List<ITask> _failedTasks = new List<ITask>();

        private readonly GameStart _game;

        public TaskTests(GameStart game)
        {
            _game = game;
        }

        private JObject ServerTask(string templateId)
        {
            return _game.Server.State.User["Tasks"].OfType<JObject>().FirstOrDefault(t => (string)t["task_template_id"] == templateId || (string)t["daily_task_template_id"] == templateId);
        }

        private ITask Task(string templateId)
        {
            return _game.Service<ITaskManager>().GetTasks().FirstOrDefault(t => (t.TaskTemplateId?.Value ?? t.DailyTaskTemplateId?.Value) == templateId);
        }

        /// <summary>Runs until a popup of the type shows; the player closes the popups before it.</summary>
        private T Popup<T>(Func<T, bool> which = null) where T : Component
        {
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            var closed = new HashSet<INotification>();
            _game.RunUntil(() =>
            {
                var active = popups.GetActiveNotification() as Component;
                if (active != null && !(active is T) && closed.Add((INotification)active))
                {
                    ((INotification)active).Close();
                }
                return active is T && (which == null || which((T)active));
            });
            return (T)popups.GetActiveNotification();
        }

        /// <summary>Runs until the popups that show are closed (the failed challenge's on its button, noted) and
        /// done holds, by default: no popup shows or waits and the commands so far have reached the server.</summary>
        private void Settle(Func<bool> done = null)
        {
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            ExecutionBatch batch = _game.Service<IBatchManager>().LazyBatch;
            var closed = new HashSet<INotification>();
            _game.RunUntil(() =>
            {
                var active = popups.GetActiveNotification();
                if (active is FailedTaskNotification && closed.Add(active))
                {
                    _failedTasks.Add(((FailedTaskNotificationData)active.GetData()).Task);
                    Tap(active, 0);
                }
                else if (active != null && closed.Add(active))
                {
                    active.Close();
                }
                return done != null ? done() : active == null && !popups.HasNext() && (batch.QueuedBatch == null || batch.QueuedBatch.Count == 0) && batch.ExecutingBatch == null;
            });
        }

        /// <summary>A tap on the popup's button (of those it was given, in their order).</summary>
        private static void Tap(INotification popup, int button)
        {
            var group = (Component)popup.GetType().GetField("ButtonGroup").GetValue(popup);
            Button[] buttons = group.GetComponentsInChildren<Button>();
            buttons[button].OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>The task's bookmark beside the park (its item in the HUD's popup previews) is tapped: its accept
        /// popup shows.</summary>
        private AcceptTaskNotification TapPreview(ITask task)
        {
            // the bookmarks stand in the order of the previews
            List<IPopupPreview> previews = _game.Service<IPopupPreviewManager>().GetPreviews().ToList();
            PopupPreviewViewModel[] bookmarks = UnityEngine.Object.FindObjectOfType<PopupPreviewWidget>().Config.GetComponentsInChildren<PopupPreviewViewModel>();
            Assert.Equal(previews.Count, bookmarks.Length);
            bookmarks[previews.FindIndex(p => ((AcceptTaskNotificationData)p.Config.Data).Task == task)].OnClick();
            return Popup<AcceptTaskNotification>(p => ((AcceptTaskNotificationData)((INotification)p).GetData()).Task == task);
        }

        /// <summary>A product dragged from its view in the shop's list into the park onto the cell, then the
        /// placement's confirm button (BuildingTests.DragFromShop).</summary>
        private void Place(string productId, int x, int y)
        {
            Assert.True(BuildingTests.DragFromShop(_game, productId, x, y));
        }

        [Fact]
        public void TasksDialoguesTipsAndCutscenes()
        {
            var state = _game.Server.State;
            var user = state.User;
            IBalanceProvider balance = _game.Service<IBalanceProvider>();
            IUserLevelProvider level = _game.Service<IUserLevelProvider>();

            // the mayor's challenge ran out while the player was away: it fails with its popup, among the start's
            Settle(() => _failedTasks.Any());
            Assert.Equal("task_challenge_benches", _failedTasks.Single().TaskTemplateId.Value);
            Assert.Null(Task("task_challenge_benches"));

            // the visitor's generated task is declined, the advisor's accepted; the advisor's menu opens; the task
            // window lists the task
            Tap(TapPreview(Task("task_visitor_bench")), 1);
            ITask tree = Task("task_tree");
            Tap(TapPreview(tree), 0);
            Assert.Null(Task("task_visitor_bench"));
            Assert.Equal(TaskState.Started, tree.State);
            UnityEngine.Object.FindObjectOfType<MenuButtons>().FocusAdvisor();
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AdvisorContextMenu>() != null);
            UnityEngine.Object.FindObjectOfType<MenuButtons>().ShowTaskWindow();
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<TaskWindow>() != null);
            TaskWindow taskWindow = UnityEngine.Object.FindObjectOfType<TaskWindow>();
            TaskViewModel treeView = taskWindow.TaskListConfig.GetComponentsInChildren<TaskViewModel>().Single(v => v.Task == tree);
            treeView.OnClick();
            Assert.Same(tree, taskWindow.SelectedTask.Task);
            // no time to buy for a task that is not a challenge: its view's button for it is hidden
            Assert.False(treeView.ExtendTimeButton.gameObject.activeSelf);

            // a daily task arrives (the debug view's daily tasks) with its popup, and is accepted
            List<ITask> held = _game.Service<ITaskManager>().GetTasks().ToList();
            GUIInput.Click("Debug");
            _game.RunFor(0.2);
            GUIInput.Click("DailyTasks");
            _game.RunFor(0.2);
            GUIInput.Click("daily_buy_bench");
            GUIInput.Click("Create DailyTask");
            _game.RunUntil(() => _game.Service<ITaskManager>().GetTasks().Except(held).Any());
            GUIInput.Click("X");
            ITask daily = _game.Service<ITaskManager>().GetTasks().Except(held).Single();
            Tap(Popup<AcceptTaskNotification>(p => ((AcceptTaskNotificationData)((INotification)p).GetData()).Task == daily), 0);
            Assert.Equal("daily_buy_bench", daily.DailyTaskTemplateId.Value);
            Assert.Equal(TaskState.Started, daily.State);

            // an oak tree is placed: the advisor speaks, the task is redeemed with its reward
            uint money = balance.GetBalance(Currency.Default);
            long xp = level.Level.Xp;
            Place("tree_oak", 44, 30);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogueViewModel>().IsPlaying());
            DialogueViewModel dialogue = UnityEngine.Object.FindObjectOfType<DialogueViewModel>();
            GameStart.Tap(dialogue.ClickArea.transform, () => dialogue.ProgressDialogue(true));
            Tap(Popup<RedeemTaskNotification>(), 0);
            _game.RunUntil(() => tree.State == TaskState.Redeemed);
            Assert.Equal(money + 100, balance.GetBalance(Currency.Default));
            Assert.Equal(xp + 20, level.Level.Xp);

            // the redeemed task's trigger: the tip on tasks shows and is read, the park tour plays to its end
            Popup<TipNotification>().Close();
            var cutscenes = (CutsceneComponent)_game.Service<ICutsceneManager>();
            _game.RunUntil(() => cutscenes.IsCutscenePlaying);
            _game.RunUntil(() => !cutscenes.IsCutscenePlaying, 40);
            Assert.True(cutscenes.IsCutsceneFinished("park_tour"));

            // the server: the challenge failed, the generated task declined, the advisor's redeemed with its reward
            // and dialogue, the tip read, the cutscene finished, the trigger executed, the daily task handed out and accepted
            Settle();
            Assert.Null(ServerTask("task_challenge_benches"));
            Assert.Null(ServerTask("task_visitor_bench"));
            Assert.Equal("Redeemed", (string)ServerTask("task_tree")["State"]);
            Assert.Equal(balance.GetBalance(Currency.Default), (uint)state.Balance("default"));
            Assert.Equal(level.Level.Xp, (long)user["current_xp"]);
            Assert.Contains("dialogue_task_done", user["dialogues_finished"].Values<string>());
            Assert.Equal(new[] { "tip_tasks" }, user["known_tips"].Values<string>());
            Assert.Contains("park_tour", user["cutscenes_finished"].Values<string>());
            Assert.Contains("trigger_task_tree_redeemed", user["executed_triggers"].Values<string>());
            Assert.Equal("Started", (string)_game.Server.State.User["Tasks"].Single(t => (string)t["_id"] == daily.Id.Value)["State"]);
        }

        [Fact]
        public void AchievementsAndTriggers()
        {
            Settle();
            var state = _game.Server.State;
            var user = state.User;
            int money = state.Balance("default");
            int premium = state.Balance("premium");
            var achievement = _game.Service<IAchievementManager>().AllActiveAchievements.Single(a => a.Template.Id.Value == "achievement_decorator");
            Assert.Equal(1, achievement.NextAchievementLevel);

            // two benches more in the park: the decorator's next level with its reward; the trigger of three benches
            // grants money, hands out the zookeeper's task and plays his dialogue, once
            Place("bench", 46, 30);
            Place("bench", 48, 30);
            Tap(Popup<AchievementUnlockedNotification>(), 0);
            _game.RunUntil(() => (int)user["achievement_progress"][0]["Level"] == 1 && user["dialogues_finished"].Values<string>().Contains("dialogue_benches"));
            Assert.True(achievement.Fulfilled);
            Assert.Equal(premium + 5, state.Balance("premium"));
            Assert.Equal(money + 50, state.Balance("default"));
            ITask zookeeper = Task("task_zookeeper_tree");
            Assert.Equal(TaskState.Active, zookeeper.State);
            Assert.Equal(zookeeper.Id.Value, (string)ServerTask("task_zookeeper_tree")["_id"]);
            Assert.Contains("trigger_three_benches", user["executed_triggers"].Values<string>());
            Assert.DoesNotContain(((TriggerManager)_game.Service<ITriggerManager>()).ActiveTriggers, t => t.Id.Value == "trigger_three_benches");
        }
    }
}
