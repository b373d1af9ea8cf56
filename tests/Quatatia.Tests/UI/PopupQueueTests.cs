/*
 * Tests the PopupManager's queue using one reusable TestPopup under it, an ErrorData type ranked
 * PRIORITY_ERROR, and a service locator holding a bus, an input manager and a UI manager. Popups
 * are requested through ShowPopupMessage on the bus, and closing the shown popup brings up the
 * next one. ShowLoadingScreenMessage holds the queue and LoadingScreenHiddenMessage releases it.
 * Dispose destroys the manager and clears the locator so tests share no state.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.UIManagement;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.UI
{
    /// <summary>
    /// The popup manager shows one popup at a time, the most urgent first, and holds popups back while the
    /// loading screen is up.
    /// </summary>
    [Collection("Engine loop")]
    public class PopupQueueTests : IDisposable
    {
        /// <summary>
        /// Minimal popup view: it stores whatever data it is given, opens by activating its
        /// GameObject, and closes by asking its Manager to close the current popup, which is how
        /// the tests move the queue on.
        /// </summary>
        public class TestPopup : MonoBehaviour, INotification
        {
            private INotificationData _data;

            public PopupManager Manager { get; set; }

            public void SetData(INotificationData data)
            {
                _data = data;
            }

            public INotificationData GetData()
            {
                return _data;
            }

            public void Close()
            {
                Manager.CloseCurrentPopup();
            }

            public void Open()
            {
                gameObject.SetActive(true);
            }

            public void AddButtons(IEnumerable<NotificationButton> buttons)
            {
            }
        }

        private class ErrorData : BaseNotificationData
        {
            public override PopupPriority Priority
            {
                get { return PopupPriority.PRIORITY_ERROR; }
            }
        }

        private readonly IMessageBus _bus;
        private readonly PopupManager _manager;
        private readonly TestPopup _popup;

        public PopupQueueTests()
        {
            var locator = new ServiceManager();
            ServiceLocator.Instance = locator;
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            locator.RegisterSingleton<IInputManager, InputManager>();
            locator.RegisterSingleton<IUIManager, UIManager>();
            _bus = locator.GetService<IMessageBus>();

            _manager = new GameObject("Popups").AddComponent<PopupManager>();
            _manager.ModalOverlay = new GameObject("Overlay").AddComponent<Image>();
            _manager.PopupCanvas = new GameObject("PopupCanvas").AddComponent<Canvas>();
            _manager.BalanceCanvas = new GameObject("Balance").AddComponent<Canvas>();
            _manager.Advisor = new GameObject("Advisor");
            var popup = new GameObject("TestPopup");
            // The single popup starts hidden under the manager; showing a popup is what activates
            // it.
            popup.SetActive(false);
            popup.transform.SetParent(_manager.transform);
            _popup = popup.AddComponent<TestPopup>();

            // as in the game: the UI manager is initialized after the scene's popup manager woke
            ((UIManager)locator.GetService<IUIManager>()).Initialize();
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_manager.gameObject);
            PlayerLoop.Step();
            ServiceLocator.Instance = null;
        }

        private void Show(INotificationData data)
        {
            // Every request names TestPopup and leaves the second argument null, so all data goes
            // through the same view.
            _bus.Publish(new ShowPopupMessage(this, typeof(TestPopup), null, data));
        }

        [Fact]
        public void PopupsWaitForTheOneShownAndTheMostUrgentComesFirst()
        {
            var first = new BaseNotificationData { Title = "first" };
            var normal = new BaseNotificationData { Title = "normal" };
            var urgent = new ErrorData { Title = "urgent" };

            // The first request shows at once because nothing is up yet; the other three queue
            // behind it.
            Show(first);
            Show(normal);
            Show(urgent);
            Show(new BaseNotificationData { Title = "normal" });

            Assert.Same(first, _manager.GetActiveNotification().GetData());
            Assert.True(_popup.gameObject.activeSelf);

            // Closing brings up the urgent error next, although both normal requests were made
            // before it.
            _popup.Close();
            Assert.Same(urgent, _manager.GetActiveNotification().GetData());

            _popup.Close();
            Assert.Same(normal, _manager.GetActiveNotification().GetData());

            // After the third close nothing is active or pending. The last request, a different
            // object with the same title as one already queued, never showed.
            _popup.Close();
            Assert.Null(_manager.GetActiveNotification());
            Assert.False(_manager.HasNext());
        }

        [Fact]
        public void TheLoadingScreenHoldsPopupsBackExceptThoseFlaggedForIt()
        {
            // While the loading screen is up, ordinary popups are held and nothing is shown.
            _bus.Publish(new ShowLoadingScreenMessage(string.Empty, this));
            var welcome = new BaseNotificationData { Title = "welcome" };
            var loginError = new BaseNotificationData { Title = "error", AdditionalFlags = PopupFlag.LoadingScreen };

            Show(welcome);
            Assert.Null(_manager.GetActiveNotification());

            Show(loginError);
            // The popup flagged PopupFlag.LoadingScreen shows at once despite the loading screen.
            Assert.Same(loginError, _manager.GetActiveNotification().GetData());
            _popup.Close();
            // Closing it does not release the held welcome popup while the loading screen is still
            // up.
            Assert.Null(_manager.GetActiveNotification());

            _bus.Publish(new LoadingScreenHiddenMessage(this));
            Assert.Same(welcome, _manager.GetActiveNotification().GetData());
        }
    }
}
