using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.PhotoShare
{
    using System;
    using GalsaNia.Core.Game.Input;
    using GalsaNia.Core.Messages;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A popup that shows a captured screenshot with help text. Init sizes the mask to 650 high and
    /// as wide as the screen's aspect ratio needs. ProcessData fills in the sprite and text and
    /// chooses which of two images to show. DeInit publishes PhotoUiCloseMessage only when the
    /// close button was used, and PhotoShareUi answers that by restoring the UI and stopping photo
    /// input.
    /// </summary>
    public class PhotoShareNotification : AbstractNotification<PhotoShareNotificationData>
    {
        public Image Screenshot;
        public RectTransform Mask;
        public Image Opa;
        public Image Photographer;
        public Text _helpText;
        private Texture2D _texture;

        private IInputManager _inputManager;
        private bool _closeButtonClicked;

        protected override void Init()
        {
            base.Init();

            int height = 650;
            
            double deviceHeight = Screen.height;
            double deviceWidth = Screen.width;
            // On a 1920x1080 screen, 1920/1080*650 is about 1155.56, which rounds to 1156.
            double wantedWidth = (deviceWidth / deviceHeight) * height;
            
            int wantedWidthRounded = Convert.ToInt32(Math.Round(wantedWidth));

            Mask.SetSize(new Vector2(wantedWidthRounded, height));

            // Reset on every Init so a reused window starts without the flag.
            _closeButtonClicked = false;
        }
        
        protected override void DeInit()
        {
            base.DeInit();

            if (_closeButtonClicked)
            {
                _bus.Publish(new PhotoUiCloseMessage(this));
            }
        }
        
        protected override void ProcessData(PhotoShareNotificationData data)
        {
            // With no sprite nothing is updated, and any earlier content stays.
            if (data._sprite == null)
            {
                return;
            }
            
            this._texture = data._sprite.texture;
            Screenshot.sprite = data._sprite;
            _helpText.text = data._helpText;
            
            // A true booster flag shows Opa and hides Photographer; false does the opposite.
            if (data._booster)
            {
                Opa.gameObject.SetActive(true);
                Photographer.gameObject.SetActive(false);
            }
            else
            {
                Opa.gameObject.SetActive(false);
                Photographer.gameObject.SetActive(true);
            }
        }

        public void OnClosedButtonClicked()
        {
            // Set before Close() so it is already true whenever DeInit runs afterwards.
            _closeButtonClicked = true;
            Close();
        }


    }
}
