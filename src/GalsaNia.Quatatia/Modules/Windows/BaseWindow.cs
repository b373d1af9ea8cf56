using System.Collections;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Windows
{
    /// <summary>
    /// Base of the game's windows, shown and closed by the navigator (<see cref="INavigator"/>) on
    /// <see cref="Navigate"/> messages. A window that shows animated fades in when it is enabled; a window that
    /// may not close (<see cref="MayClose"/> false) stays open when asked to close.
    /// </summary>
    public abstract class BaseWindow : ViewModelBehavior
    {
        public const float FADE_DURATION = 0.25f;

        private bool _mayClose = true;

        public bool Animate { get; set; }

        public bool MayClose
        {
            get { return _mayClose; }
            set { _mayClose = value; }
        }

        protected override void Init()
        {
            base.Init();
            if (Animate)
            {
                StartCoroutine(FadeIn());
            }
        }

        /// <summary>
        /// Asks the navigator to close this window.
        /// </summary>
        public virtual void OnCloseClicked()
        {
            OnClosed();
        }

        /// <summary>
        /// Closes this window (the navigator closes it if it may close).
        /// </summary>
        protected void OnClosed()
        {
            _bus.Publish(new Navigate(this, GetType(), NavigateAction.Close));
        }

        private IEnumerator FadeIn()
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                yield break;
            }
            float time = 0f;
            while (time < FADE_DURATION)
            {
                canvasGroup.alpha = time / FADE_DURATION;
                yield return null;
                time += Time.deltaTime;
            }
            canvasGroup.alpha = 1f;
        }
    }

    /// <summary>
    /// A window opened with a window action of type <typeparamref name="T"/>, kept in <see cref="_windowAction"/>
    /// before the window is initialized.
    /// </summary>
    public abstract class BaseWindow<T> : BaseWindow, IWindowActionProvider, IWindowActionProvider<T>
        where T : BaseWindowAction
    {
        protected T _windowAction;

        public T WindowAction
        {
            get { return _windowAction; }
        }

        public void SetWindowAction(T action)
        {
            _windowAction = action;
            if (isActiveAndEnabled)
            {
                OnWindowActionChanged();
            }
        }

        void IWindowActionProvider.SetWindowAction(BaseWindowAction action)
        {
            SetWindowAction(action as T);
        }

        /// <summary>
        /// Called when an open window is given a new window action.
        /// </summary>
        protected virtual void OnWindowActionChanged()
        {
        }
    }
}
