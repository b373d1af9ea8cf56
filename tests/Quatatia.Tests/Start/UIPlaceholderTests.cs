using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Start
{
    /// <summary>
    /// The host's placeholders of the game's UI prefabs, from the start: the shop window opens on the shop button
    /// (Navigator loads Prefabs/UI/Windows/ShopWindow), a popup opens once the loading screen is gone (PopupManager
    /// loads Prefabs/UI/Notifications/StandardNotification) and closes on its button (its close clip calls OnClosed).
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
        public void TheShopWindowOpensOnItsButton()
        {
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();

            // what MenuButtons.ShowShop does
            _game.Service<IShopManager>().OpenShop();
            _game.RunUntil(() => navigator.CurrentNavigate != null);

            ShopWindow window = navigator.GetComponentInChildren<ShopWindow>();
            Assert.Same(window, navigator.CurrentNavigate.WindowInstance);
            Assert.True(window.gameObject.activeInHierarchy);
            Assert.Equal(Loca.Get("shop_window_title"), window.Title.text);
        }

        [Fact]
        public void APopupOpensAndClosesOnItsButton()
        {
            IMessageBus bus = _game.Service<IMessageBus>();
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            bool tapped = false;
            bool closed = false;
            bus.Subscribe<PopupClosedMessage>(m => closed = true);
            if (UnityEngine.Object.FindObjectOfType<LoadingScreen>() == null)
            {
                bus.Publish(new LoadingScreenHiddenMessage(this));
            }

            bus.Publish(new ShowPopupMessage(this, typeof(StandardNotification), new[] { new NotificationButton("OK", n => tapped = true) },
                new StandardNotificationData { Title = "Title", Content = "Content" }));
            _game.RunUntil(() => popups.GetActiveNotification() != null);
            StandardNotification popup = (StandardNotification)popups.GetActiveNotification();
            Assert.True(popup.gameObject.activeInHierarchy);
            Assert.Equal("Content", popup.TextLabel.text);

            Button button = popup.ButtonGroup.GetComponentInChildren<Button>();
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => closed);

            Assert.True(tapped);
            Assert.Null(popups.GetActiveNotification());
            Assert.False(popup.gameObject.activeSelf);
        }
    }
}
