/*
 * Popup where the player picks a rating from one to five stars. ProcessData resolves services,
 * builds five star entries and fills the localized texts. Star views call PreviewRating,
 * ClearPreviewRating and SetRating through Unity messages, and SetRating redraws the stars and
 * swaps the advisor sprite and text. The rating manager reads RatingValue when the rate button is
 * pressed. Closing with the visible toggle checked marks the popup as never to be shown again.
 */
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Settings;
using UnityEngine.EventSystems;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Rating
{
	public class RatingNotification : AbstractNotification<RatingNotificationData>
	{
		public Toggle Toggle;
		public Text ToggleLabel;
		public Text TitleLabel;
		public Text AdvisorText;
		public Image Advisor;
		public Sprite AdvisorVerHappy;
		public Sprite AdvisorHappy;
		public Sprite AdvisorSad;
		public Sprite AdvisorVerySad;
		public Button CloseButton;
		public GameObject Pointer;
		public ListConfig RatingStarListConfig;

		public int RatingValue {
			get { return _ratingValue; }
		}

		private ListProvider<RatingData, RatingStarViewModel> _ratingStarListProvider;
		private List<RatingData> _ratingStarData;
		/// <summary>
		/// The committed rating; 0 until a star is clicked.
		/// </summary>
		private int _ratingValue;

		private const float POINTER_SHOW_DELAY = 2.0f;

		private IRatingManager ratingManager;
		private ISettingsManager _settings;
		private IUserManager _userManager;

		public override void OnClosed()
		{
			// The toggle counts only while visible, and it is hidden while the show counter is 1
			// or less.
			if (Toggle.isOn && Toggle.gameObject.activeSelf) {
				ratingManager.DontShowAgain();
			}
			base.OnClosed();
		}

		public void PreviewRating(int rating)
		{
			// Redraws with the hovered rating, then restores the committed value so
			// ClearPreviewRating can return to it.
			int previousRatingValue = _ratingValue;
			SetRating(rating);
			_ratingValue = previousRatingValue;
		}

		public void ClearPreviewRating()
		{
			SetRating(_ratingValue);
		}

		public void SetRating(int rating)
		{
			int i;

			for (i = 0; i < _ratingStarData.Count; i++) {
				// Stars whose index is below the rating are lit: rating 3 lights indices 0, 1 and
				// 2, and rating 0 lights none.
				_ratingStarData[i].Active = (i <= rating - 1);
			}
			_ratingStarListProvider.UpdateData(_ratingStarData);
			_ratingValue = rating;

			// A localized placeholder stands in for the name until the username has been
			// validated.
			string username = !_settings.Settings.UsernameValidated ? Loca.Get("$username") : _userManager.User.Username;

			// Ratings 0 to 2 share the very sad advisor. Anything above 4 falls through to the
			// very happy branch.
			if (rating <= 2) {
				Advisor.sprite = AdvisorVerySad;
				AdvisorText.text = Loca.Get("bad_rating_advisor_text");
			} else if (rating == 3) {
				Advisor.sprite = AdvisorSad;
				AdvisorText.text = Loca.Get("neutral_rating_advisor_text");
			} else if (rating == 4) {
				Advisor.sprite = AdvisorHappy;
				AdvisorText.text = Loca.Get("good_rating_advisor_text", "user", username);
			} else {
				Advisor.sprite = AdvisorVerHappy;
				AdvisorText.text = Loca.Get("very_good_rating_advisor_text");
			}
		}

		protected override void ProcessData(RatingNotificationData data)
		{
			_settings = ServiceLocator.Instance.GetService<ISettingsManager>();
			_userManager = ServiceLocator.Instance.GetService<IUserManager>();

			TitleLabel.text = data.Title;
			string username = !_settings.Settings.UsernameValidated ? Loca.Get("$username") : _userManager.User.Username;
			AdvisorText.text = Loca.Get("label_ratingtext2", "user", username);
			_ratingValue = 0;
			ratingManager = ServiceLocator.Instance.GetService<IRatingManager>();
			ToggleLabel.text = Loca.Get("chkbox_dont_show_again");
			// The provider is built once and reused each time the popup receives new data.
			if (_ratingStarListProvider == null) {
				_ratingStarListProvider = new ListProvider<RatingData, RatingStarViewModel>(RatingStarListConfig);
				_ratingStarListProvider.UpdateDelegate = UpdateSelection;
			}
			// Five entries are rebuilt on every call, carrying ratings 1 through 5.
			_ratingStarData = new List<RatingData>();
			for (int i = 0; i < 5; i++) {
				_ratingStarData.Add(new RatingData(i + 1));
			}
			_ratingStarListProvider.UpdateData(_ratingStarData);
			// RatingManager.Show writes this counter before publishing. A value above 1 means at
			// least the second show, so the opt-out toggle and the close button appear.
			bool showButton = PlayerPrefs.GetInt(RatingManager.PlayerPrefsCounterKey) > 1;
			Toggle.gameObject.SetActive(showButton);
			CloseButton.gameObject.SetActive(showButton);
			data.MayUseCloseButton = showButton;
			Pointer.gameObject.SetActive(false);
		}

		protected override void Init()
		{
			base.Init();
			// The pointer hint appears after 2 seconds. DeInit cancels the pending call if the
			// popup goes away sooner.
			Invoke("ShowPointer", POINTER_SHOW_DELAY);
		}

		protected override void DeInit()
		{
			base.DeInit();
			CancelInvoke("ShowPointer");
		}

		private void UpdateSelection(RatingStarViewModel comp, RatingData data)
		{
			comp.RatingValue = data.Rating;
			comp.Active = data.Active;
		}

		private void ShowPointer()
		{
			Pointer.SetActive(true);
		}
	}
	
}
