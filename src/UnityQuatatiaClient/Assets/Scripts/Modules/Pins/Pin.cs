/*
 * Displays one pin on the UI and forwards its clicks. Setting Config stores the config and redraws
 * the icon from Config.IconName. The read-only properties pass straight through to Config, so they
 * need a config to be set first. A click plays the config's sound and then invokes the Clicked
 * delegate, which the render manager assigns. With ClickOnPress, the click fires on pointer down
 * and the next pointer-click event is swallowed, so one tap triggers only once.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Sound;


namespace GalsaNia.Quatatia.Modules.Pins
{
    public class Pin : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        private PinConfig _config;
        private bool _clickedOnPress;
        public Image IconImage;
        public System.Func<Pin, bool> Clicked;

        public float LifeTime
        {
            get { return Config.LifeTime; }
        }

        public bool RemoveOnClick
        {
            get { return Config.RemoveOnClick; }
        }

        public string PinType
        {
            get { return Config.PinType; }
        }

        public PinConfig Config
        {
            get { return _config; }
            set
            {
                _config = value;
                Refresh();
            }
        }

        /// <summary>
        /// Does nothing while the config or the icon image is missing. The Config setter calls it
        /// on every assignment, including when the manager gives a reused pin a new config.
        /// </summary>
        private void Refresh()
        {
            if (Config != null && IconImage != null)
            {
                Sprite icon = IconUtils.GetIcon(Config.IconName);
                IconImage.sprite = icon;
            }
        }


        /// <summary>
        /// Turns masking off on both the icon and the pin's own image, so UI masks above the pin
        /// don't clip them.
        /// </summary>
        private void Awake()
        {
            if (IconImage != null)
            {
                IconImage.maskable = false;
            }

            var img = GetComponent<Image>();
            if (img != null)
            {
                img.maskable = false;
            }

        }

        /// <summary>
        /// The render manager calls this after it has set Config and Clicked, so subclasses can
        /// read Config.Data here.
        /// </summary>
        public virtual void Init()
        {
        }

        public void OnClick()
        {
            Sounds.PlaySound(Config.ClickSound);
            if (Clicked != null)
            {
                Clicked(this);
            }
        }

        public void OnPress()
        {
            if (Config.ClickOnPress)
            {
                _clickedOnPress = true;
                OnClick();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Swallows the click event that follows a press which already fired OnClick, and
            // resets the flag for the next tap.
            if (Config.ClickOnPress && _clickedOnPress)
            {
                _clickedOnPress = false;
                return;
            }
            OnClick();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPress();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
