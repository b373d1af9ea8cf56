/*
 * Scene-wide manager that keeps at most one tooltip on screen. ShowToolTip replaces the current
 * view with a new prefab instance, fills it from the config and moves it inside the canvas at the
 * end of the frame. Tooltips are shown only after the all-initialized bus message and stop at the
 * de-initialize message. The config's trigger is notified whenever its tooltip is hidden or
 * refused. The hide overloads act only when the given trigger or view owns the current tooltip.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips
{
    using Core.Application;
    using Core.Game.Input;
    using Core.Messages;
    using Core.Service;

    using Helper;

    using Input.DragDrop;

    using System.Collections;

    using UnityEngine;

    public class ToolTipManager : MonoBehaviour
    {
        public RectTransform CanvasRect;

        private static ToolTipManager instance;

        private BaseToolTipView _currentToolTip;

        private bool _initialized = false;

        private void Awake()
        {
            instance = this;

            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bus.Subscribe<DeInitializeApplicationMessage>(OnGameDeinit);
            bus.Subscribe<AllInitializedMessage>(OnGameInit);
        }

        public static ToolTipManager Instance
        {
            get
            {
                // Falls back to a scene search when this is read before Awake has set the static
                // field.
                if (instance == null)
                {
                    instance = FindObjectOfType<ToolTipManager>();
                }

                return instance;
            }
        }

        public void ShowToolTip(IToolTipConfig config, Vector3 position)
        {
            // Requests are ignored until AllInitializedMessage arrives, and again after
            // de-initialization.
            if (!_initialized)
            {
                return;
            }

            // Clears any current tooltip first, which also notifies that tooltip's trigger.
            HideToolTip();

            // No tooltip is created while in drag-and-drop input mode, but the requesting trigger
            // is still told its tooltip is hidden.
            if (ServiceLocator.Instance.GetService<IInputManager>().GetCurrentInputMode() is DragDropInputMode)
            {
                if (config.Trigger != null)
                {
                    config.Trigger.NotifyHidden();
                }
            } else {
                // For a plain ToolTipConfig this loads Prefabs/UI/ToolTips/StandardToolTip. The
                // instance is parented to the manager without keeping its world position.
                GameObject instance = Instantiate(Resources.Load("Prefabs/UI/ToolTips/" + config.PrefabName) as GameObject, gameObject.transform, false);

                var view = instance.GetComponent<BaseToolTipView>();
                _currentToolTip = view;
                instance.gameObject.SetActive(true);
                view.SetData(config);
                StartCoroutine(RepositionToolTip(position));
            }
        }

        public IEnumerator RepositionToolTip(Vector3 position)
        {
            // Waits until the end of the frame so KeepInBounds reads the rect size after layout,
            // not right after instantiation. The null check covers a tooltip that was hidden
            // during the wait.
            yield return new WaitForEndOfFrame();


            if (_currentToolTip != null)
            {
                _currentToolTip.RectTransform.anchoredPosition = KeepInBounds(ToScreenPoint(position), _currentToolTip.RectTransform);
            }
        }

        public void UpateToolTipPosition(Vector2 delta)
        {
            if (_currentToolTip != null)
            {
                // The delta is given in screen pixels and is converted to canvas units before it
                // shifts the tooltip.
                _currentToolTip.RectTransform.anchoredPosition += ToScreenPoint(delta);
            }
        }

        /// <summary>
        /// Scales a screen-pixel vector into canvas units. With a 1920x1080 canvas on a 960x540
        /// screen, (100, 50) becomes (200, 100).
        /// </summary>
        private Vector2 ToScreenPoint(Vector2 pos)
        {
            return new Vector2(pos.x * (CanvasRect.sizeDelta.x / Screen.width),
                               pos.y * (CanvasRect.sizeDelta.y / Screen.height));
        }

        public void HideToolTip(BaseToolTipTrigger trigger)
        {
            // Only the trigger whose config opened the current tooltip can close it through this
            // overload.
            if (_currentToolTip != null && _currentToolTip.GetData().Trigger == trigger)
            {
                HideToolTip();
            }
        }

        public void HideToolTip(BaseToolTipView toolTip)
        {
            if (_currentToolTip == toolTip)
            {
                HideToolTip();
            }
        }

        public void HideToolTip()
        {
            if (_currentToolTip != null)
            {
                if (_currentToolTip.GetData().Trigger != null)
                {
                    _currentToolTip.GetData().Trigger.NotifyHidden();
                }

                Destroy(_currentToolTip.gameObject);
                _currentToolTip = null;
            }
        }

        /// <summary>
        /// Clamps a position so the rect fits between 0 and the canvas size on each axis. Every
        /// check tests the original startPos, and when two checks both fire the later one wins.
        /// Example: with a canvas width of 1920 and a rect width of 300, x 1800 becomes 1620.
        /// </summary>
        protected Vector3 KeepInBounds(Vector3 startPos, RectTransform rect)
        {
            float maxWidth = CanvasRect.sizeDelta.x;
            float maxHeight = CanvasRect.sizeDelta.y;

            Vector3 returnVal = new Vector3(startPos.x, startPos.y, startPos.z);

            if (startPos.x + rect.rect.width > maxWidth)
            {
                returnVal.x = maxWidth - rect.rect.width;
            }

            if (startPos.x < 0)
            {
                returnVal.x = 0;
            }

            if (startPos.y < 0)
            {
                returnVal.y = 0;
            }

            if (startPos.y + rect.rect.height > maxHeight)
            {
                returnVal.y = maxHeight - rect.rect.height;
            }

            return returnVal;
        }

        private void OnGameDeinit(DeInitializeApplicationMessage msg)
        {
            // Also hides any open tooltip, so nothing stays on screen while de-initialized.
            _initialized = false;
            HideToolTip();
        }

        private void OnGameInit(AllInitializedMessage msg)
        {
            _initialized = true;
        }
    }
}
