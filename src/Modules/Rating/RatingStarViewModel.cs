/*
 * One star in the rating list. A click, pointer enter and pointer exit are each forwarded by
 * SendMessageUpwards to the parent's SetRating, PreviewRating and ClearPreviewRating.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Rating
{
	public class RatingStarViewModel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public Sprite ActiveSprite;
		public Sprite InactiveSprite;

		public Button RatingButton;

		private bool _active;

		public int RatingValue { get; set; }

		public bool Active {
			get { return _active; }
			set {
				_active = value;
				// Setting Active swaps the button sprite at once, so each data update redraws the
				// star.
				RatingButton.image.sprite = value ? ActiveSprite : InactiveSprite;
			}
		}

		public void OnClick()
		{
			SendMessageUpwards("SetRating", RatingValue);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			SendMessageUpwards("PreviewRating", RatingValue);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			SendMessageUpwards("ClearPreviewRating");
		}
	}
}
