using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Achievements.Notifications;
using GalsaNia.Quatatia.Modules.Achievements.Scripts;
using GalsaNia.Quatatia.Modules.Achievements.ViewModels;
using GalsaNia.Quatatia.Modules.Cutscenes;
using GalsaNia.Quatatia.Modules.Dialogues.Scripts;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Preview;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Challenges;
using GalsaNia.Quatatia.Modules.Tasks.Challenges.Scripts;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.Tips;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Scripts.UI;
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
            // Both kinds of template id are matched, since daily tasks carry theirs under
            // daily_task_template_id. The first match wins, so with two tasks of one template only
            // the first is found, and null is returned when none matches.
            return _game.Server.State.User["Tasks"].OfType<JObject>().FirstOrDefault(t => (string)t["task_template_id"] == templateId || (string)t["daily_task_template_id"] == templateId);
        }

        private ITask Task(string templateId)
        {
            // A daily task has no TaskTemplateId, so the daily template id is compared in its
            // place. As on the server side, the first match wins and null means no such task.
            return _game.Service<ITaskManager>().GetTasks().FirstOrDefault(t => (t.TaskTemplateId?.Value ?? t.DailyTaskTemplateId?.Value) == templateId);
        }

        /// <summary>Runs until a popup of the type shows; the player closes the popups before it.</summary>
        private T Popup<T>(Func<T, bool> which = null) where T : Component
        {
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            // Each popup is closed once only: one still active on later frames after its Close is
            // not closed again.
            var closed = new HashSet<INotification>();
            _game.RunUntil(() =>
            {
                var active = popups.GetActiveNotification() as Component;
                // A popup of the wanted type whose predicate fails is left open, so the loop waits
                // on it. Queued popups of the type must therefore come in the order they are asked
                // for.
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
            // The lazy batch is taken once, and its queued and executing parts are read on each
            // frame.
            ExecutionBatch batch = _game.Service<IBatchManager>().LazyBatch;
            var closed = new HashSet<INotification>();
            _game.RunUntil(() =>
            {
                var active = popups.GetActiveNotification();
                // A failed challenge's popup is answered on its first button instead of being
                // closed. Its task is noted in the static list shared by the class's tests.
                if (active is FailedTaskNotification && closed.Add(active))
                {
                    _failedTasks.Add(((FailedTaskNotificationData)active.GetData()).Task);
                    Tap(active, 0);
                }
                else if (active != null && closed.Add(active))
                {
                    active.Close();
                }
                // A given done replaces the default condition entirely. Settle(() =>
                // _failedTasks.Any()) then stops without waiting for popups or the batch to empty.
                return done != null ? done() : active == null && !popups.HasNext() && (batch.QueuedBatch == null || batch.QueuedBatch.Count == 0) && batch.ExecutingBatch == null;
            });
        }

        /// <summary>A tap on the popup's button (of those it was given, in their order).</summary>
        private static void Tap(INotification popup, int button)
        {
            // The popup type must have a public field named ButtonGroup, or GetField gives null
            // and this line throws.
            var group = (Component)popup.GetType().GetField("ButtonGroup").GetValue(popup);
            // Buttons are indexed in child order, and an index past the last throws.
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
            // The bookmark is picked by the index of its preview, which holds only while both
            // lists are the same length. Every preview's data must be an
            // AcceptTaskNotificationData, or the cast below throws.
            Assert.Equal(previews.Count, bookmarks.Length);
            PopupPreviewViewModel bookmark = bookmarks[previews.FindIndex(p => ((AcceptTaskNotificationData)p.Config.Data).Task == task)];
            GameStart.Tap(bookmark, bookmark.OnClick);
            return Popup<AcceptTaskNotification>(p => ((AcceptTaskNotificationData)((INotification)p).GetData()).Task == task);
        }

        /// <summary>The popups showing tapped away, the advisor in the park tapped by the finger: a tap on its context
        /// menu's button with the icon given.</summary>
        internal static void TapAdvisorMenu(GameStart game, string icon)
        {
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            // (a popup's object may show the next popup of its type: each popup is known by its data)
            var closed = new HashSet<INotificationData>();
            game.RunUntil(() =>
            {
                INotification active = popups.GetActiveNotification();
                // Keyed by data rather than by object, since one popup object can be reused for
                // the next popup of its type.
                if (active != null && closed.Add(active.GetData()))
                {
                    active.Close();
                }
                // The tap waits until no popup shows and none is queued, so the menu is not
                // covered.
                return active == null && !popups.HasNext();
            });
            game.TapContextMenu(game.Service<IHintsManager>().Advisor3D, icon);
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
            // Single requires that exactly one task failed.
            Assert.Equal("task_challenge_benches", _failedTasks.Single().TaskTemplateId.Value);
            Assert.Null(Task("task_challenge_benches"));

            // the visitor's generated task is declined, the advisor's accepted
            Tap(TapPreview(Task("task_visitor_bench")), 1);
            ITask tree = Task("task_tree");
            // the accept popup shows the task's condition and its rewards (coins and xp)
            AcceptTaskNotification accept = TapPreview(tree);
            // The view binds its task a few frames after the popup shows.
            _game.RunUntil(() => accept.TaskView.Task == tree, 5);
            Assert.Equal(tree.Conditions, accept.TaskView.ConditionConfig.GetComponentsInChildren<ConditionViewModel>().Select(v => v.Condition));
            // Two reward actions: the coins and the xp.
            Assert.Equal(2, accept.TaskView.ActionConfig.GetComponentsInChildren<ActionViewModel>().Count(v => v.Action != null));
            Tap(accept, 0);
            Assert.Null(Task("task_visitor_bench"));
            Assert.Equal(TaskState.Started, tree.State);

            // the advisor in the park, tapped by the finger: its menu opens at it, a tap on empty ground beside it
            // closes the menu, as one on a walking employee (which opens nothing) does; tapped again, its tips button
            // opens the tip window, where the tip on tasks is found under its category and read
            GameEntity advisor = _game.Service<IHintsManager>().Advisor3D;
            _game.ContextMenuAt(advisor, _game.TapPark(advisor));
            // An empty cell beside the advisor.
            _game.ClickPark(29, 27);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AdvisorContextMenu>() == null, 5);
            _game.ContextMenuAt(advisor, _game.TapPark(advisor));
            _game.TapPark(_game.Park.EntityManager.GetEntities().First(e => e.HasModule<EmployeeDataProvider>()));
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AdvisorContextMenu>() == null, 5);
            TapAdvisorMenu(_game, "icon_faq");
            TipWindow tips = _game.Window<TipWindow>(() => { });
            tips.TipCategories.GetComponentsInChildren<TipCategoryViewModel>().Single(v => v.Category == TipCategory.Visitors).ButtonToggle.isOn = true;
            TipSelectionViewModel tipTasks = tips.Tips.GetComponentsInChildren<TipSelectionViewModel>().Single(v => v.Tip.Id.Value == "tip_tasks");
            GameStart.Tap(tipTasks, tipTasks.OnClick);
            Assert.Equal(new[] { "Accept a task, fulfil its conditions and collect the reward." }, tips.TextTipConfig.GetComponentsInChildren<Text>().Select(t => t.text));
            GameStart.Tap(tips, tips.OnCloseClicked);
            GameStart.Tap(tips, tips.OnCloseClicked);
            _game.RunUntil(() => !tips.gameObject.activeInHierarchy, 5);

            // the mayor's running challenge: its button beside the park shows it, its condition and featured reward;
            // the player can do it
            ITask fountain = Task("task_challenge_fountain");
            ChallengeButton fountainButton = UnityEngine.Object.FindObjectOfType<ChallengeButtons>().ButtonList.GetComponentsInChildren<ChallengeButton>().Single(b => b.Task == fountain);
            GameStart.Tap(fountainButton, fountainButton.OnClick);
            ChallengeNotification challenge = Popup<ChallengeNotification>();
            _game.RunUntil(() => challenge.ChallengeView.Task == fountain, 5);
            Assert.Equal(fountain.Conditions, challenge.ChallengeView.ConditionConfig.GetComponentsInChildren<ConditionViewModel>().Select(v => v.Condition));
            Assert.Single(challenge.ChallengeView.FeaturedActionsConfig.GetComponentsInChildren<ActionViewModel>(), v => v.Action != null);
            Tap(challenge, 1);
            // Waits until the challenge popup has been replaced.
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupManager>().GetActiveNotification() != (INotification)challenge, 5);
            Assert.Equal(TaskState.Started, fountain.State);
            Assert.Equal("Started", (string)ServerTask("task_challenge_fountain")["State"]);
            // Client and server expiry times may differ by up to two seconds either way.
            Assert.InRange((long)ServerTask("task_challenge_fountain")["expiration_time"] - fountain.ChallengeExpirationTime.ToLong(), -2, 2);
            // its button's countdown reads as the time left (a day less the seconds since: hours and minutes)
            Assert.Matches(@"^23 h \d{2} min$", fountainButton.Countdown.text);
            // time bought for it: its button again, the popup's "buy time" and the confirmation's "yes" take five
            // premium for eight hours more
            uint premium = balance.GetBalance(Currency.Premium);
            long expiry = fountain.ChallengeExpirationTime.ToLong();
            GameStart.Tap(fountainButton, fountainButton.OnClick);
            // The challenge popup's first button is "buy time", and the confirmation's first is
            // "yes".
            Tap(Popup<ChallengeNotification>(), 0);
            Tap(Popup<StandardNotification>(), 0);
            Assert.Equal(premium - 5, balance.GetBalance(Currency.Premium));
            // Eight hours is 8 * 60 * 60 = 28800 seconds added to the expiry.
            Assert.Equal(expiry + 8 * 60 * 60, fountain.ChallengeExpirationTime.ToLong());

            // the task window lists the task
            GameStart.Tap(MenuButtons.Instance, MenuButtons.Instance.ShowTaskWindow);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<TaskWindow>() != null);
            TaskWindow taskWindow = UnityEngine.Object.FindObjectOfType<TaskWindow>();
            TaskViewModel treeView = taskWindow.TaskListConfig.GetComponentsInChildren<TaskViewModel>().Single(v => v.Task == tree);
            GameStart.Tap(treeView, treeView.OnClick);
            Assert.Same(tree, taskWindow.SelectedTask.Task);
            // no time to buy for a task that is not a challenge: its view's button for it is hidden
            Assert.False(treeView.ExtendTimeButton.gameObject.activeSelf);
            // the task, followed since accepted: its view's follow checkbox off takes its condition from the task
            // preview beside the park, on again shows it there
            Func<ICondition[]> previewed = () => UnityEngine.Object.FindObjectOfType<TaskPreviewWidget>().ConditionList
                .GetComponentsInChildren<TaskPreviewConditionViewModel>().Select(v => v.Condition).Where(c => c != null).ToArray();
            // The tree task has exactly one condition; Single throws otherwise.
            Assert.Contains(tree.Conditions.Single(), previewed());
            treeView.CheckboxFollow.isOn = false;
            Assert.False(tree.Follow);
            Assert.DoesNotContain(tree.Conditions.Single(), previewed());
            treeView.CheckboxFollow.isOn = true;
            Assert.True(tree.Follow);
            Assert.Contains(tree.Conditions.Single(), previewed());

            // two daily tasks arrive (the debug view's daily tasks) with their popups, the second queued behind the
            // first (shown in the same popup as it closes); both are accepted and read
            List<ITask> held = _game.Service<ITaskManager>().GetTasks().ToList();
            GUIInput.Click("Debug");
            _game.RunFor(0.2);
            GUIInput.Click("DailyTasks");
            _game.RunFor(0.2);
            GUIInput.Click("daily_buy_bench");
            // Two clicks create two daily tasks, and the wait below counts exactly two new ones.
            GUIInput.Click("Create DailyTask");
            GUIInput.Click("Create DailyTask");
            _game.RunUntil(() => _game.Service<ITaskManager>().GetTasks().Except(held).Count() == 2);
            GUIInput.Click("X");
            ITask[] dailies = _game.Service<ITaskManager>().GetTasks().Except(held).ToArray();
            // The first daily's popup must show first. A popup of this type with other data is not
            // closed, so the call would wait on it.
            Tap(Popup<AcceptTaskNotification>(p => ((AcceptTaskNotificationData)((INotification)p).GetData()).Task == dailies[0]), 0);
            Tap(Popup<AcceptTaskNotification>(p => ((AcceptTaskNotificationData)((INotification)p).GetData()).Task == dailies[1]), 0);
            _game.RunUntil(() => dailies.All(t => t.Read), 5);
            Assert.All(dailies, t => Assert.Equal("daily_buy_bench", t.DailyTaskTemplateId.Value));
            Assert.All(dailies, t => Assert.Equal(TaskState.Started, t.State));

            // an oak tree is placed: the advisor speaks, the task is redeemed with its reward
            uint money = balance.GetBalance(Currency.Default);
            long xp = level.Level.Xp;
            // the task's condition beside the park (the task preview's) is tapped: the shop shows the oak, dragged from there
            TaskPreviewConditionViewModel condition = UnityEngine.Object.FindObjectOfType<TaskPreviewWidget>().ConditionList.GetComponentsInChildren<TaskPreviewConditionViewModel>()
                .Single(v => v.Condition == tree.Conditions.Single());
            // Tapping the condition's progress button opens the shop.
            GameStart.Tap(condition.ProgressButton, condition.OnClick);
            ShopWindow shop = _game.Window<ShopWindow>(() => { });
            ShopItemViewModel oak = shop.ItemListConfig.GetComponentsInChildren<ShopItemViewModel>().Single(v => v.Item != null && v.Item.Id.Value == "tree_oak");
            Assert.True(BuildingTests.DragIntoPark(_game, oak.GetComponent<DragObject>(), 44, 30, 1));
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogueViewModel>().IsPlaying());
            DialogueViewModel dialogue = UnityEngine.Object.FindObjectOfType<DialogueViewModel>();
            // The tap moves the advisor's dialogue on, and the redeem popup follows it.
            GameStart.Tap(dialogue.ClickArea.transform, () => dialogue.ProgressDialogue(true));
            Tap(Popup<RedeemTaskNotification>(), 0);
            _game.RunUntil(() => tree.State == TaskState.Redeemed);
            // The tree task's reward is 100 coins and 20 xp.
            Assert.Equal(money + 100, balance.GetBalance(Currency.Default));
            Assert.Equal(xp + 20, level.Level.Xp);

            // the redeemed task's trigger: the tip on tasks shows and is read, the park tour plays to its end
            TipNotification tip = Popup<TipNotification>();
            GameStart.Tap(tip.CloseButton, tip.Close);
            // The concrete component is needed for IsCutscenePlaying and IsCutsceneFinished.
            var cutscenes = (CutsceneComponent)_game.Service<ICutsceneManager>();
            _game.RunUntil(() => cutscenes.IsCutscenePlaying);
            // The park tour is given a longer limit to play to its end.
            _game.RunUntil(() => !cutscenes.IsCutscenePlaying, 40);
            Assert.True(cutscenes.IsCutsceneFinished("park_tour"));

            // the server: the challenge failed, the generated task declined, the advisor's redeemed with its reward
            // and dialogue, the time bought for the running challenge, the tip read, the cutscene finished, the trigger
            // executed, the daily tasks handed out, accepted and read
            Settle();
            Assert.Null(ServerTask("task_challenge_benches"));
            Assert.Null(ServerTask("task_visitor_bench"));
            Assert.Equal("Redeemed", (string)ServerTask("task_tree")["State"]);
            Assert.Equal(balance.GetBalance(Currency.Default), (uint)state.Balance("default"));
            Assert.Equal(level.Level.Xp, (long)user["current_xp"]);
            Assert.Equal(balance.GetBalance(Currency.Premium), (uint)state.Balance("premium"));
            Assert.InRange((long)ServerTask("task_challenge_fountain")["expiration_time"] - fountain.ChallengeExpirationTime.ToLong(), -2, 2);
            Assert.Contains("dialogue_task_done", user["dialogues_finished"].Values<string>());
            // Exactly one tip is known: the one read here.
            Assert.Equal(new[] { "tip_tasks" }, user["known_tips"].Values<string>());
            Assert.Contains("park_tour", user["cutscenes_finished"].Values<string>());
            Assert.Contains("trigger_task_tree_redeemed", user["executed_triggers"].Values<string>());
            // Looked up by _id, since both dailies share a template and ServerTask would only find
            // the first.
            Assert.All(dailies, d => Assert.Equal("Started", (string)_game.Server.State.User["Tasks"].Single(t => (string)t["_id"] == d.Id.Value)["State"]));
            Assert.All(dailies, d => Assert.True((bool?)_game.Server.State.User["Tasks"].Single(t => (string)t["_id"] == d.Id.Value)["Read"]));
        }

        [Fact]
        public void AchievementsAndTriggers()
        {
            // Settling first closes the start's popups if this test runs before the other. It also
            // lets the balances below be read after every command has reached the server.
            Settle();
            var state = _game.Server.State;
            var user = state.User;
            int money = state.Balance("default");
            int premium = state.Balance("premium");
            var achievement = _game.Service<IAchievementManager>().AllActiveAchievements.Single(a => a.Template.Id.Value == "achievement_decorator");
            Assert.Equal(1, achievement.NextAchievementLevel);

            // the achievements window (the HUD's button) lists the decorator, its first level reached
            AchievementWindow window = _game.Window<AchievementWindow>(() => GameStart.Tap(MenuButtons.Instance, MenuButtons.Instance.ShowAchievements));
            UserAchievementViewModel decorator = window.SwipeListConfig.GetComponentsInChildren<UserAchievementViewModel>().Single(v => v.Achievement != null);
            Assert.Same(achievement, decorator.Achievement);
            // Of the decorator's two levels, only the first is fulfilled.
            Assert.Equal(new[] { true, false }, decorator.AchievementLevelsList.GetComponentsInChildren<AchievementTrophyViewModel>().Select(t => t.AchievementLevelInfo.Fulfilled));
            GameStart.Tap(window, window.OnCloseClicked);
            _game.RunUntil(() => !window.gameObject.activeInHierarchy, 5);

            // two benches more in the park: the decorator's next level with its reward; the trigger of three benches
            // grants money, hands out the zookeeper's task and plays his dialogue, once
            Place("bench", 46, 30);
            Place("bench", 48, 30);
            // its popup shows the level's reward
            AchievementUnlockedNotification unlocked = Popup<AchievementUnlockedNotification>();
            Assert.Single(unlocked.ActionList.GetComponentsInChildren<ActionViewModel>(), v => v.Action != null);
            Tap(unlocked, 0);
            // The decorator must be the first entry of the server's achievement progress.
            _game.RunUntil(() => (int)user["achievement_progress"][0]["Level"] == 1 && user["dialogues_finished"].Values<string>().Contains("dialogue_benches"));
            Assert.True(achievement.Fulfilled);
            // Five premium is the decorator level's reward, and fifty coins the trigger's money.
            Assert.Equal(premium + 5, state.Balance("premium"));
            Assert.Equal(money + 50, state.Balance("default"));
            ITask zookeeper = Task("task_zookeeper_tree");
            Assert.Equal(TaskState.Active, zookeeper.State);
            Assert.Equal(zookeeper.Id.Value, (string)ServerTask("task_zookeeper_tree")["_id"]);
            Assert.Contains("trigger_three_benches", user["executed_triggers"].Values<string>());
            // The trigger leaves the active ones once executed, so more benches do not run it
            // again.
            Assert.DoesNotContain(((TriggerManager)_game.Service<ITriggerManager>()).ActiveTriggers, t => t.Id.Value == "trigger_three_benches");
        }
    }
}
