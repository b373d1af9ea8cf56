/*
 * Tests the Navigator against a hand-built UI: a root canvas holding the navigator, a balance
 * canvas, an advisor container and a modal overlay, with two test windows under the navigator.
 * Navigate messages on the bus show or close windows and pass window actions in. They also switch
 * the overlay, advisor and balance canvas by WindowMode and pick a music loop, which the recording
 * Music fake captures. Each test gets its own service locator and UI root, both torn down in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.UI
{
    /// <summary>
    /// The navigator shows and closes its windows on Navigate messages of the bus.
    /// </summary>
    [Collection("Engine loop")]
    public class NavigationTests : IDisposable
    {
        public class ShopTestAction : BaseWindowAction
        {
            public string Item;
        }

        /// <summary>
        /// Copies the action's Item into Shown on Init and again whenever a new action reaches a
        /// window already shown; the second Show in the first test relies on the latter.
        /// </summary>
        public class ShopTestWindow : BaseWindow<ShopTestAction>
        {
            public string Shown;

            protected override void Init()
            {
                base.Init();
                Shown = _windowAction != null ? _windowAction.Item : null;
            }

            protected override void OnWindowActionChanged()
            {
                Shown = _windowAction != null ? _windowAction.Item : null;
            }
        }

        public class InfoTestWindow : BaseWindow
        {
        }

        /// <summary>
        /// Music manager fake that only records the names passed to SetSoundLoop; every other
        /// member does nothing or echoes its argument.
        /// </summary>
        private class Music : IMusicManager
        {
            public readonly List<string> Loops = new List<string>();

            public float MusicVolume { get; set; }

            public void SetDefaultMusicSource(FadingAudioSource source)
            {
            }

            public void SetAmbientSource(FadingAudioSource source)
            {
            }

            public string SetSoundLoop(string name, float fadeSpeed = 0.5f, bool loop = true)
            {
                Loops.Add(name);
                return name;
            }

            public string SetAtmoLoop(string name, float fadeSpeed = 0.5f)
            {
                return name;
            }

            public void FadeVolume(bool fadeIn, float fadeSeconds = 1f)
            {
            }

            public void SetMasterMixer(AudioMixer mixer)
            {
            }

            public string GetCurrentSoundLoop()
            {
                // The latest requested loop counts as current, and null is returned before any
                // request.
                return Loops.Count > 0 ? Loops[Loops.Count - 1] : null;
            }
        }

        private readonly IMessageBus _bus;
        private readonly Music _music = new Music();
        private readonly GameObject _root;
        private readonly Navigator _navigator;
        private readonly ShopTestWindow _shop;
        private readonly InfoTestWindow _info;

        /// <summary>
        /// A fresh ServiceManager becomes the global locator for each test, holding a MessageBus
        /// and this test's Music instance, so each test starts with an empty bus and an empty music
        /// record.
        /// </summary>
        public NavigationTests()
        {
            var locator = new ServiceManager();
            ServiceLocator.Instance = locator;
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            locator.RegisterInstance<IMusicManager>(null, _music);
            _bus = locator.GetService<IMessageBus>();

            _root = new GameObject("UI");
            _navigator = new GameObject("Navigator").AddComponent<Navigator>();
            _navigator.transform.SetParent(_root.transform);
            _navigator.WindowCanvas = _root.AddComponent<Canvas>();
            _navigator.BalanceCanvas = new GameObject("Balance").AddComponent<Canvas>();
            _navigator.BalanceCanvas.transform.SetParent(_root.transform);
            _navigator.AdvisorContainer = new GameObject("Advisor");
            _navigator.AdvisorContainer.transform.SetParent(_root.transform);
            _navigator.ModalOverlay = new GameObject("Overlay").AddComponent<Image>();
            // The overlay gets its own Canvas with sorting order 10. The first test expects the
            // balance canvas at 9 when ShowBalance is not requested.
            _navigator.ModalOverlay.gameObject.AddComponent<Canvas>().sortingOrder = 10;
            _navigator.ModalOverlay.transform.SetParent(_root.transform);

            _shop = AddWindow<ShopTestWindow>();
            _info = AddWindow<InfoTestWindow>();
        }

        public void Dispose()
        {
            // Destroying the root takes the navigator, canvases and windows with it. The step lets
            // Unity's end-of-frame destroy happen before the locator is cleared.
            UnityEngine.Object.Destroy(_root);
            PlayerLoop.Step();
            ServiceLocator.Instance = null;
        }

        /// <summary>
        /// Windows start inactive, so Unity defers their Awake until the navigator first activates
        /// them. Each also gets a CanvasGroup, whose alpha the fade test reads.
        /// </summary>
        private T AddWindow<T>() where T : BaseWindow
        {
            var window = new GameObject(typeof(T).Name);
            window.SetActive(false);
            window.transform.SetParent(_navigator.transform);
            window.AddComponent<CanvasGroup>();
            return window.AddComponent<T>();
        }

        [Fact]
        public void ShowingAWindowHidesTheOthersHandsItItsActionAndSetsWhatIsShownAroundIt()
        {
            // A single Show with overlay, balance and advisor flags, an action and a music name;
            // each effect is checked below.
            _bus.Publish(new Navigate(this, typeof(ShopTestWindow), NavigateAction.Show,
                WindowMode.ShowOverlay | WindowMode.ShowBalance | WindowMode.ShowAdvisor, new ShopTestAction { Item = "lion" }, music: "music_shop"));

            Assert.True(_shop.gameObject.activeSelf);
            Assert.False(_info.gameObject.activeSelf);
            Assert.Equal("lion", _shop.Shown);
            Assert.Same(_shop, _navigator.CurrentNavigate.WindowInstance);
            Assert.True(_navigator.ModalOverlay.gameObject.activeSelf);
            Assert.True(_navigator.AdvisorContainer.activeSelf);
            // ShowBalance puts the balance canvas one sorting order above the window canvas.
            Assert.Equal(_navigator.WindowCanvas.sortingOrder + 1, _navigator.BalanceCanvas.sortingOrder);
            Assert.Equal("music_shop", _music.GetCurrentSoundLoop());

            _bus.Publish(new Navigate(this, typeof(ShopTestWindow), NavigateAction.Show, WindowMode.ShowOverlay, new ShopTestAction { Item = "zebra" }));
            Assert.Equal("zebra", _shop.Shown);

            // Showing another window without flags hides the shop and turns the overlay and
            // advisor off again.
            _bus.Publish(new Navigate(this, typeof(InfoTestWindow), NavigateAction.Show));

            Assert.False(_shop.gameObject.activeSelf);
            Assert.True(_info.gameObject.activeSelf);
            Assert.False(_navigator.ModalOverlay.gameObject.activeSelf);
            Assert.False(_navigator.AdvisorContainer.activeSelf);
            Assert.Equal(9, _navigator.BalanceCanvas.sortingOrder);
        }

        [Fact]
        public void AWindowClosesWhenItMayAndTheCloseIsAnnounced()
        {
            var closed = new List<Type>();
            _bus.Subscribe<WindowClosedMessage>(msg => closed.Add(msg.WindowType));
            _bus.Publish(new Navigate(this, typeof(ShopTestWindow), NavigateAction.Show, WindowMode.ShowOverlay));

            // With MayClose false the close click is ignored: the window stays up and no close is
            // announced.
            _shop.MayClose = false;
            _shop.OnCloseClicked();

            Assert.True(_shop.gameObject.activeSelf);
            Assert.Empty(closed);

            _shop.MayClose = true;
            _shop.OnCloseClicked();

            Assert.False(_shop.gameObject.activeSelf);
            Assert.Equal(new[] { typeof(ShopTestWindow) }, closed);
            // After the close nothing is current and the overlay goes off, while the advisor
            // container is active even though the shop was shown without ShowAdvisor.
            Assert.Null(_navigator.CurrentNavigate);
            Assert.False(_navigator.ModalOverlay.gameObject.activeSelf);
            Assert.True(_navigator.AdvisorContainer.activeSelf);
        }

        [Fact]
        public void AnAnimatedWindowFadesInOverTheFrames()
        {
            _bus.Publish(new Navigate(this, typeof(InfoTestWindow), NavigateAction.Show, WindowMode.None, animate: true));
            var group = _info.GetComponent<CanvasGroup>();

            // One frame into the animated show, the window is at most half faded in; ten more
            // frames bring its alpha to exactly 1.
            PlayerLoop.Step();
            Assert.InRange(group.alpha, 0f, 0.5f);

            PlayerLoop.Run(10);
            Assert.Equal(1f, group.alpha);
        }
    }
}
