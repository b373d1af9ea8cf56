/*
 * Shows one hint bubble at a time, driven entirely by bus messages. HintsRenderer keeps a pending
 * config and releases it into the HintViewModel immediately or from Update once no loading screen
 * is up and the advisor is not hidden. HintViewModel draws whatever config it holds, shifts its
 * layout when menu buttons are requested, and publishes a HideHintMessage when the hint's lifetime
 * runs out, which the renderer turns back into clearing the view.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class HintsRenderer : ViewModelBehavior
    {
        public HintViewModel Hint;

        /// <summary>
        /// Pending hint waiting to be shown; set to null as soon as it is passed to the view.
        /// </summary>
        private HintConfig _config;
        /// <summary>
        /// Only gates Update's release of a pending hint; the view itself draws from its own
        /// config.
        /// </summary>
        private bool _hideAdvisor;
        /// <summary>
        /// True between a loading screen being shown and being hidden, holding back pending hints.
        /// </summary>
        private bool _loading;

        protected override void Init() {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<ShowHintMessage>(OnShowHint));
            AddSubscribtionForCleanup(_bus.Subscribe<HideHintMessage>(OnHideHint));
            AddSubscribtionForCleanup(_bus.Subscribe<Navigate>(OnNavigate));
            AddSubscribtionForCleanup(_bus.Subscribe<ShowLoadingScreenMessage>(OnShowLoadingScreen));
            AddSubscribtionForCleanup(_bus.Subscribe<LoadingScreenHiddenMessage>(OnLoadingScreenHidden));
            AddSubscribtionForCleanup(_bus.Subscribe<AnimateHintMessage>(OnAnimateHint));
            // Starts with the advisor hidden, so a pending hint waits until a navigation or
            // loading-screen event shows it.
            Hide();
        }

        protected override void DeInit() {
            base.DeInit();
            // Reset so a renderer initialised again does not stay blocked by a loading screen
            // whose hidden message it never received.
            _loading = false;
        }

        /// <summary>
        /// Showing a screen without the advisor hides; any other navigation, including hide
        /// actions, shows.
        /// </summary>
        private void OnNavigate(Navigate msg) {
            if (msg.Action == NavigateAction.Show && !msg.ShowAdvisor) {
                Hide();
            } else {
                Show();
            }
        }

        private void Show() {
            _hideAdvisor = false;
            Hint.Refresh();
        }

        private void Hide() {
            _hideAdvisor = true;
            Hint.Refresh();
        }

        /// <summary>
        /// Hints arriving while this object is inactive are dropped, not queued.
        /// </summary>
        private void OnShowHint(ShowHintMessage msg) {
            //skip if not active
            if (!gameObject.activeInHierarchy) {
                return;
            }

            // If an earlier hint is still pending, the one currently displayed is cleared before
            // the new config replaces the pending one.
            if (_config != null) {
                KillActiveMessage();
            }

            _config = msg.Config;
            // Outside loading the hint is shown at once even when the advisor is hidden; during
            // loading Update picks it up later.
            if (!_loading) {
                ShowHint();
            }
        }

        void Update() {
            //Show after loading screen is gone or menu is opened
            if (_config != null && !_loading && !_hideAdvisor) {
                ShowHint();
            }
        }

        /// <summary>
        /// Hands the pending config to the view and clears it, so each config is drawn once.
        /// </summary>
        private void ShowHint()
        {
            if (_config != null)
            {
                Hint.Config = _config;
                Hint.Refresh();
                _config = null;
            }
        }

        /// <summary>
        /// Refreshes only when something is displayed, so repeated kills do no redundant UI work.
        /// </summary>
        private void KillActiveMessage() {
            if (Hint.Config != null) {
                Hint.Config = null;
                Hint.Refresh();
            }
        }

        /// <summary>
        /// Only a hide for the same hint type as the displayed one clears it, so a stale timer from
        /// an older hint of another type has no effect.
        /// </summary>
        private void OnHideHint(HideHintMessage msg) {
            if (Hint.Config != null && msg.HintType.Equals(Hint.Config.HintType)) {
                KillActiveMessage();
            }
        }

        private void OnShowLoadingScreen(ShowLoadingScreenMessage msg) {
            _loading = true;
            Hide();
        }

        private void OnLoadingScreenHidden(LoadingScreenHiddenMessage msg) {
            _loading = false;
            Show();
        }

        /// <summary>
        /// The click_fail sound plays even when the view has no animation.
        /// </summary>
        private void OnAnimateHint(AnimateHintMessage msg) {
            if (Hint.Animation != null) {
                Hint.Animation.Play();
            }
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("click_fail");
        }
    }

    /// <summary>
    /// Renders one HintConfig: clears and deactivates itself when the config is null, otherwise
    /// fills text and icon and runs an optional auto-hide timer.
    /// </summary>
    public class HintViewModel : MonoBehaviour
    {
        public Text Text;
        public Image Icon;
        public Animation Animation;
        public Animator ShrinkAnimator;
        public LayoutGroup Layout;
        /// <summary>
        /// Records whether the layout currently carries the menu-button offset, so the offset is
        /// applied only once.
        /// </summary>
        private bool _moved = false;
        private Coroutine _hideRoutine;
        public HintConfig Config
        {
            get;
            set;
        }

        public void Refresh()
        {
            if (Config == null)
            {
                if (Text != null)
                {
                    Text.text = string.Empty;
                }
                gameObject.SetActiveWithCheck(false);
                return;
            }

            gameObject.SetActiveWithCheck(true);

            //if config changes the layout display
            if (_moved && !Config.ShowMenuButtons)
            {
                // Example: a config with menu buttons shifts the layout down 100, and the next
                // config without them shifts it back up 100; two configs with buttons in a row
                // move it only once.
                Layout.transform.localPosition = Layout.transform.localPosition + new Vector3(0f, 100f);
            }
            else if(!_moved && Config.ShowMenuButtons)
            {
                Layout.transform.localPosition = Layout.transform.localPosition - new Vector3(0f, 100f);
            }

            // A null config returns earlier and leaves this flag unchanged, so the offset persists
            // while the hint is hidden.
            _moved = Config.ShowMenuButtons;

            //update UI
            if (Text != null) {
                Text.text = Config.Text;
            }
            if (Icon != null) {
                // An empty icon name hides the icon object instead of loading a sprite.
                if (!string.IsNullOrEmpty(Config.Icon)) {
                    Icon.gameObject.SetActiveWithCheck(true);
                    Icon.sprite = IconUtils.GetIcon(Config.Icon);
                } else {
                    Icon.gameObject.SetActiveWithCheck(false);
                }
            }
            //start timer
            if (_hideRoutine != null) {
                // Every refresh cancels the previous timer, so a new hint gets its own full
                // lifetime.
                StopCoroutine(_hideRoutine);
                _hideRoutine = null;
            }
            // A lifetime of zero or less keeps the hint until it is explicitly hidden; Unity
            // cannot start coroutines on inactive objects, hence the activity check.
            if (Config.LifeTime > 0 && gameObject.activeInHierarchy) {
                _hideRoutine = StartCoroutine(WaitForSecondsAndHide(Config.LifeTime));
            }
        }

        private System.Collections.IEnumerator WaitForSecondsAndHide(float lifeTime) {
            yield return new WaitForSeconds(lifeTime);
            // Uses the config held when the timer fires, so the hide targets that hint's type via
            // HintsRenderer.OnHideHint.
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new HideHintMessage(this, Config.HintType));
        }

        /// <summary>
        /// The animator's current isActive is read before it is flipped: when active the text
        /// collapses to an ellipsis, otherwise the full config text returns.
        /// </summary>
        public void TriggerBubbleShrink()
        {
            if (ShrinkAnimator.GetBool("isActive"))
            {
                Text.text = "...";
            }
            else
            {
                Text.text = Config.Text;
            }
            ShrinkAnimator.SetBool("isActive", !ShrinkAnimator.GetBool("isActive"));
        }
    }
}
