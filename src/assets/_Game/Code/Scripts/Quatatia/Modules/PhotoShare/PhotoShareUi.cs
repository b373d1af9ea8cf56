/*
 * Drives photo mode. PhotoModeMessage starts PhotoShareInputMode, shows PhotoUi and hides the
 * listed UI. The photo button flashes for 0.1 s, hides PhotoUi, and at the end of the frame
 * captures the full screen into a texture and sprite, then shows PhotoShareNotification with New
 * and Share buttons. New starts photo mode again; Share hands the texture to the native share
 * call, runs PhotoSharedCommand and restores the UI. PhotoUiCloseMessage also restores the UI, and
 * only the latest capture is kept.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.PhotoShare 
{
    using System;
    using System.Collections;
    using GalsaNia.Core.Application;
    using GalsaNia.Core.Game.Input;
    using GalsaNia.Quatatia.Modules.PhotoShare.Commands;
    using GalsaNia.Quatatia.Services;
    using UnityEngine;

    // Main UI for the photo feature

    internal class PhotoShareUi : ViewModelBehavior 
    {
        /// <summary>
        /// Deactivated by HideUi(true) while in photo mode, and reactivated by HideUi(false).
        /// </summary>
        public GameObject[] ToDeactivateUi;
		public GameObject PhotoUi;
		public GameObject Flash;

        private ILocalization _loca;
		private IInputManager _inputManager;

		private Sprite _img;
		private Texture2D _texture;
		private bool _closeButtonClicked;

        protected override void registerServices()
        {
			base.registerServices();
			_loca = _serviceLocator.GetService<ILocalization>();
			_inputManager = _serviceLocator.GetService<IInputManager>();
		}
		
        protected override void Init()
		{
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<PhotoModeMessage>(OnPhotoMode));
			AddSubscribtionForCleanup(_bus.Subscribe<PhotoUiCloseMessage>(OnCloseUi));
			AddSubscribtionForCleanup(_bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApplication));
			
			_closeButtonClicked = true;
		}

		protected override void DeInit()
		{
			base.DeInit();
			
			// Restores the normal state; also reached through OnCancel and the application
			// de-initialize message.
			PhotoUi.SetActive (false);
			HideUi ( false);
			_inputManager.StopInputMode(InputModeStop.AfterTransition);
			// This also stops a pending CaptureScreenshot, which runs on that object.
			MobileNativeBehaviour.instance.StopAllCoroutines ();
		}
		
		private void OnDeInitializeApplication (DeInitializeApplicationMessage obj)
		{
			DeInit();
		}

		/// <summary>
		/// true deactivates the objects and false reactivates them.
		/// </summary>
		private void HideUi(bool visible)
		{
            foreach (var ui in ToDeactivateUi)
			{
				ui.SetActive(!visible);		
			}
		}

		void OnPhotoMode (PhotoModeMessage obj)
		{
			startPhotoMode ();
		}

		private void startPhotoMode()
		{
			// A new input mode object is created on every start, including each New photo.
			_inputManager.StartInputMode(new PhotoShareInputMode(_inputManager, _bus));
			PhotoUi.SetActive ( true);
			HideUi (true);

		}

		void OnCloseUi (PhotoUiCloseMessage obj)
		{
			HideUi (false);
			_inputManager.StopInputMode(InputModeStop.AfterTransition);
		}

		public void OnCancel()
		{
			DeInit();
		}
		
		public void OnPhotoButtonClicked()
		{
			Flash.SetActive (true);

			StartCoroutine (TakePhoto ());
			
		}
			
		private IEnumerator TakePhoto(){

			// Keeps the flash visible for 0.1 s before the capture begins.
			yield return new WaitForSeconds (0.1f);
			Flash.SetActive (false);
			PhotoUi.SetActive (false);
			// The capture runs on MobileNativeBehaviour.instance rather than on this component.
			MobileNativeBehaviour.instance.StartCoroutine (CaptureScreenshot());
			yield return 0;
		}
		
		private IEnumerator CaptureScreenshot()
		{
            // ReadPixels reads the rendered frame, so this waits until rendering ends; by then
            // PhotoUi and the flash are already off.
            yield return new WaitForEndOfFrame();

			int width = Convert.ToInt32(Math.Round(Screen.width * 0.5));
			int height = Convert.ToInt32(Math.Round(Screen.height * 0.5));
			
			// Destroys the previous sprite and texture so that only one capture is held in memory.
			if (_img != null) Destroy(_img);
			if (_texture != null) Destroy(_texture);
			// A full-screen RGB24 texture without mipmaps. ReadPixels copies the screen from the
			// origin, and Apply uploads the pixels.
			_texture = new Texture2D(Screen.width,Screen.height, TextureFormat.RGB24, false);
            _texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
			_texture.Apply();

            _img = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));

			// New photo comes first as a standard button, and Share comes second as a positive
			// button.
			var notiStringParams = new NotificationButton[]
				{
					new NotificationButton(Loca.Get("photo_button_new_text"), OnNewPhotoClick, GalsaNia.Quatatia.Modules.Notifications.NotificationButtonType.Standard),
					new NotificationButton(Loca.Get("photo_button_share_text"), OnShareClick, GalsaNia.Quatatia.Modules.Notifications.NotificationButtonType.Positive)
				};

			Type notificationWindowType = typeof(PhotoShareNotification);
			
			PhotoShareNotificationData data = new PhotoShareNotificationData ();
			data._sprite = _img;
			data._booster = false;
			data._helpText = Loca.Get("photo_share_help_text");
			
			NotificationConfig config = new GalsaNia.Quatatia.Modules.Notifications.NotificationConfig(notificationWindowType, notiStringParams, data);
			_bus.Publish(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage (this, config));
			yield return 0;
		}

		public void OnNewPhotoClick(INotification notification)
		{
			startPhotoMode ();
		}
		
		public void OnShareClick(INotification notification)
		{
			// Without a texture the share call is skipped, but the statistic still goes up and the
			// UI is still restored.
			if (_texture != null) 
			{
				MobileNative.ShareImage(_texture, null);
			}

			new PhotoSharedCommand().Execute();
			
			PhotoUi.SetActive (false);
			HideUi (false);
			_inputManager.StopInputMode(InputModeStop.AfterTransition);
        }
    }
}
