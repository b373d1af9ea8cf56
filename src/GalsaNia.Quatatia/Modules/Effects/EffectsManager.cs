/*
 * Collects effects published on the message bus in a queue and starts all of them in each Update,
 * first giving visual effects a parent transform based on their layer. The manager also follows
 * loading-screen, navigation, popup and park messages to decide whether effects should be visible.
 * When that visibility changes, it publishes a toggle message. Enqueueing happens only in the bus
 * handler and starting happens only in Update, so an effect published during a frame starts on the
 * next Update. The static Instance is set in OnAwake.
 */
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class EffectManager : ViewModelBehavior
    {
        /// <summary>
        /// Holds the most recently awakened manager and stays null until OnAwake has run.
        /// </summary>
        public static EffectManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public RectTransform RootCanvasRect;
        public Transform OverlayParent;

        public bool ShowEffectsOverride { get; private set; }

        private static EffectManager _instance;

        /// <summary>
        /// Stores effects received from the bus until Update drains them; the queue never holds
        /// null because OnEffect drops null effects.
        /// </summary>
        private Queue<IEffect> _effects = new Queue<IEffect>();
        private PopupManager _popupManager;
        private bool _visible;
        /// <summary>
        /// Set from Navigate messages even while the loading screen is active, so OnClosePopup
        /// later sees the real window state.
        /// </summary>
        private bool _windowOpen;
        private bool _loadingScreenActive;


        /// <summary>
        /// The setter publishes only when the value actually changes, so repeated requests to show
        /// effects produce just one ToggleEffectsMessage.
        /// </summary>
        private bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    _bus.Publish(new ToggleEffectsMessage(this, value));
                }
            }

        }

        public override void OnAwake()
        {
            base.OnAwake();
            _instance = this;
        }
        protected override void registerServices()
        {
            base.registerServices();

            // Looked up once during registration; OnClosePopup relies on it to ask whether another
            // popup is still waiting.
            _popupManager = FindObjectOfType<PopupManager>();

            _bus.Subscribe<ParkMessage>(OnParkInitialized);
            _bus.Subscribe<Navigate>(OnNavigate);
            _bus.Subscribe<PopupClosedMessage>(OnClosePopup);
            _bus.Subscribe<ShowLoadingScreenMessage>(OnShowLoadingScreen);
            _bus.Subscribe<HideLoadingScreenMessage>(OnHideLoadingScreen);

            _bus.Subscribe<EffectMessage>(OnEffect);
        }

        private void OnEffect(EffectMessage msg)
        {
            IEffect effect = msg.Effect;

            if (effect == null)
            {
                return;
            }
            _effects.Enqueue(effect);
        }

        private void StartQueuedEffects()
        {
            // Keeps dequeuing until the queue is empty, so every effect received since the last
            // frame is started in this pass.
            while (_effects.Count > 0)
            {
                IEffect effect = _effects.Dequeue();

                if (effect is IVisualEffect)
                {
                    IVisualEffect visualEffect = effect as IVisualEffect;

                    // add to parent
                    Transform newParent = null;
                    // For any layer other than Ingame or Overlay, newParent stays null and the
                    // effect keeps whatever parent it already has.
                    switch (visualEffect.Layer)
                    {
                        case EffectLayer.Ingame:
                            newParent = RootCanvasRect;
                            break;
                        case EffectLayer.Overlay:
                            newParent = OverlayParent;
                            break;
                    }

                    if (newParent != null)
                    {
                        visualEffect.SetParent(newParent);
                    }

                }

                // Start runs for every effect, visual or not, and only after any reparenting, so
                // visual effects spawn under the right parent.
                effect.Start();
            }
        }

        private void Update()
        {
            StartQueuedEffects();
        }

        private void OnClosePopup(PopupClosedMessage m)
        {
            if (!_loadingScreenActive)
            {
                // Closing a popup shows effects again only when no loading screen is active, no
                // window is open and the popup manager has no further popup queued.
                if (!_windowOpen && !_popupManager.HasNext())
                {
                    Visible = true;
                }
            }
        }

        private void OnNavigate(Navigate nav)
        {
            if (!_loadingScreenActive)
            {
                // A Show navigation hides effects and any other action shows them; during a
                // loading screen, visibility is left to the loading-screen handlers.
                Visible = nav.Action != NavigateAction.Show;
            }
            _windowOpen = nav.Action == NavigateAction.Show;
        }

        private void OnParkInitialized(ParkMessage m)
        {
            // Park initialization and hiding the loading screen both show effects and clear the
            // loading flag, and showing the loading screen does the reverse.
            Visible = true;
            _loadingScreenActive = false;
        }

        private void OnShowLoadingScreen(ShowLoadingScreenMessage m)
        {
            Visible = false;
            _loadingScreenActive = true;
        }

        private void OnHideLoadingScreen(HideLoadingScreenMessage m)
        {
            Visible = true;
            _loadingScreenActive = false;
        }

    }
}
