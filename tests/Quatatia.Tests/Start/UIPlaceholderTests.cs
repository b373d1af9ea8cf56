using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Notifications;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Start
{
    /// <summary>
    /// The host's placeholders of the game's UI prefabs, from the start: the info window opens on the settings button
    /// (Navigator loads Prefabs/UI/Windows/InfoWindow), a popup opens (PopupManager loads
    /// Prefabs/UI/Notifications/ErrorNotification) and closes on its button (its close clip calls OnClosed); a list
    /// makes its item views from its item prefab (the employees' window, one view per slot).
    /// </summary>
    [Collection("Engine loop")]
    public class UIPlaceholderTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;

        public UIPlaceholderTests(GameStart game)
        {
            _game = game;
        }

        [Fact]
        public void TheInfoWindowOpensOnItsButton()
        {
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();

            UnityEngine.Object.FindObjectOfType<MenuButtons>().ShowSettings();
            _game.RunUntil(() => navigator.CurrentNavigate != null && navigator.CurrentNavigate.ScreenType == typeof(InfoWindow));

            InfoWindow window = navigator.GetComponentInChildren<InfoWindow>();
            Assert.Same(window, navigator.CurrentNavigate.WindowInstance);
            Assert.True(window.gameObject.activeInHierarchy);
            Assert.Contains((string)_game.Server.State.User["support_id"], window.UserId.text);
        }

        [Fact]
        public void TheEmployeesWindowShowsAViewPerSlotWhoseButtonRunsTheGame()
        {
            IEmployeeManager manager = _game.Service<IEmployeeManager>();
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();

            // the staff building's context menu button opens the employees' window: a view per slot, filled by the game
            manager.EmployeeBuildingInstance.GetModules<IContextMenuButtonProvider>().SelectMany(p => p.GetButtonConfig())
                .First(b => b.Icon == "mitarbeiter_einstellen").ClickDelegate(null);
            _game.RunUntil(() => navigator.CurrentNavigate != null && navigator.CurrentNavigate.ScreenType == typeof(EmployeesWindow));
            EmployeesWindow window = (EmployeesWindow)navigator.CurrentNavigate.WindowInstance;
            EmployeeSlotViewModel[] views = window.EmployeeSlotConfig.GetComponentsInChildren<EmployeeSlotViewModel>();
            Assert.Equal(manager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data.EmployeeSlots, views.Select(v => v.Data));

            // the free slot's button: the popup to choose a team, a view per team
            views.First(v => v.Data.Unlocked && v.Data.EmployeeTeamId == null).OnClick();
            ChooseEmployeeNotification choose = _game.PopupShown<ChooseEmployeeNotification>();
            Assert.Equal(manager.TeamTemplates.GetTemplates(), choose.EmployeeTemplateList.GetComponentsInChildren<EmployeeTeamTemplateViewModel>().Select(v => v.Template));
            choose.Close();
            window.OnCloseClicked();
            _game.RunUntil(() => navigator.CurrentNavigate == null || navigator.CurrentNavigate.ScreenType != typeof(EmployeesWindow));
        }

        [Fact]
        public void APopupOpensAndClosesOnItsButton()
        {
            IMessageBus bus = _game.Service<IMessageBus>();
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            bool tapped = false;
            bool closed = false;
            bus.Subscribe<PopupClosedMessage>(m => closed |= m.PopupType == typeof(ErrorNotification));
            // an error popup (what Bootstrap shows when the server cannot be reached)
            bus.Publish(new ShowPopupMessage(this, typeof(ErrorNotification), new[] { new NotificationButton("OK", n => tapped = true) },
                new ErrorNotificationData { Title = "Title", Content = "Content" }));
            // the popups the start shows once the loading screen has gone (the reward calendar ...) are tapped away
            var tappedAway = new HashSet<INotification>();
            _game.RunUntil(() =>
            {
                INotification active = popups.GetActiveNotification();
                if (active != null && !(active is ErrorNotification) && tappedAway.Add(active))
                {
                    active.Close();
                }
                return active is ErrorNotification;
            });
            ErrorNotification popup = (ErrorNotification)popups.GetActiveNotification();
            Assert.True(popup.gameObject.activeInHierarchy);
            Assert.Equal("Content", popup.Content.text);

            Button button = popup.ButtonGroup.GetComponentInChildren<Button>();
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => closed);

            Assert.True(tapped);
            Assert.NotSame(popup, popups.GetActiveNotification());
            Assert.False(popup.gameObject.activeSelf);
        }
    }
}
