using System;
using System.Linq;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Needs.Care;
using GalsaNia.Quatatia.Modules.News;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Pins.Messages;
using GalsaNia.Quatatia.Modules.Systemlog.Scripts;
using GalsaNia.Core.Game.Entities;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Job 16 from the start: notifications (the backend's news as a popup, the systemlog) and the pins over the park.
    /// </summary>
    [Collection("Engine loop")]
    public class NotificationTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;

        public NotificationTests(GameStart game)
        {
            _game = game;
        }

        [Fact]
        public void TheNewsArrivesOnTheSimulationAndIsFetchedWhenTappedAndTheSystemlogListsTheLevelReached()
        {
            var news = (JObject)_game.Server.State.User["notifications"][0];
            // the popups the start shows before it (the reward calendar ...) are tapped away
            var popup = _game.PopupShown<NewsNotification>();
            Assert.Equal("Welcome to the zoo", popup.Title.text);
            Assert.Null(news["fetched"]);

            // The first button in the popup's button group is the one that fetches the news. The
            // click is given event data from the current EventSystem.
            popup.ButtonGroup.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            // The fetch goes through the server, so the test waits on the live server object's
            // "fetched" key rather than a fixed time. It was null before the tap, so the tap is
            // what triggers the fetch.
            _game.RunUntil(() => news["fetched"] != null);

            Assert.False(popup.gameObject.activeSelf);

            // the advisor's menu: its systemlog button opens the systemlog, which lists the level the player reached
            // (the server's log)
            TaskTests.TapAdvisorMenu(_game, "icon_systemlog");
            SystemlogWindow log = _game.Window<SystemlogWindow>(() => { });
            var reached = (JObject)_game.Server.State.User["systemlog"][0];
            Assert.Equal(3, (int)reached["data"]["level"]);
            Assert.Equal(new[] { "Level 3 reached" }, log.ListConfig.GetComponentsInChildren<SystemlogEntry>().Select(e => e.Message.text));
            // with the time of the entry as a date and a time (the game's date format)
            Assert.Matches(@"^\d{2}/\d{2}/\d{4} \d{2}:\d{2}$", log.ListConfig.GetComponentsInChildren<SystemlogEntry>().Single().Time.text);
            GameStart.Tap(log, log.OnCloseClicked);
        }

        [Fact]
        public void TheLionsCarePinIsTappedAndOpensTheirCare()
        {
            // the lions need care from the start: a pin stands over their enclosure
            Func<Pin> carePin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.gameObject.activeInHierarchy && p.PinType == "enclosure_needcare_pin");
            // The pin may only appear after some frames, so carePin is a function that is looked
            // up again on every call. Hidden pins are skipped.
            _game.RunUntil(() => carePin() != null);
            var lions = _game.Park.EntityManager.GetEntities().Single(e => e.GetModule<ITemplateNameProviderModule>() != null
                && e.GetModule<ITemplateNameProviderModule>().TemplateName == "enclosure_savanna");
            var clicked = new System.Collections.Generic.List<string>();
            ToggleCareUIMessage care = null;
            // Both subscriptions are made before the click so that the messages it sends are
            // caught.
            _game.Service<IMessageBus>().Subscribe<PinClickedMessage>(m => clicked.Add(m.PinType));
            _game.Service<IMessageBus>().Subscribe<ToggleCareUIMessage>(m => care = m);

            // The event data is null, so this relies on the pin's click handler not reading it.
            carePin().OnPointerClick(null);
            // Half a second lets the messages reach the subscribers.
            _game.RunFor(0.5);

            Assert.Equal(new[] { "enclosure_needcare_pin" }, clicked);
            Assert.True(care.Show);
            // The care message's enclosure must belong to the savanna enclosure entity itself, not
            // to an equal copy.
            Assert.Same(lions, care.Enclosure.Owner);

            // the player cancels the care: the park's input again
            EnclosureCareUI careUi = UnityEngine.Object.FindObjectOfType<EnclosureCareUI>();
            GameStart.Tap(careUi.ButtonCancel, careUi.OnCancel);
            Assert.True(_game.Service<IInputManager>().IsDefaultInputMode());
        }
    }
}
