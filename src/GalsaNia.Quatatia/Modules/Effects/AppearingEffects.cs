/*
 * Scales a UI object in and out with elastic tweens built on ScaleToEffect. PopIn cancels running
 * tweens, enables interaction and grows from 0 to 1. PopOut shrinks to 0, stops raycasts, and on
 * completion destroys or deactivates the object before calling DisappearedDelegate. A positive
 * AppeareanceTimeLimit schedules an automatic PopOut using DestroyAfterwards, and any other value
 * only cancels a pending one.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	public class AppearingEffects : ScaleToEffect
	{
		public delegate void OnDisappearedDelegate(MonoBehaviour mb);

		public OnDisappearedDelegate DisappearedDelegate;
		public float PopInTime = 2;
		public float PopOutTime = 1;

		public bool DestroyAfterwards = true;

		private bool _isClosing = false;

		private float _appeareanceTimeLimit = -1f;

		private CanvasGroup _canvasGroup;

		public float AppeareanceTimeLimit
		{
			get
			{
				return _appeareanceTimeLimit;
			}
			set
			{
				_appeareanceTimeLimit = value;
				
				CancelInvoke("AutoPopOut");
				if (_appeareanceTimeLimit > 0f)
				{
					Invoke("AutoPopOut", _appeareanceTimeLimit);
				}
			}
		}

		public void Awake()
		{
			// Starting at zero scale keeps the object invisible until PopIn.
			transform.localScale = Vector3.zero;

			_canvasGroup = GetComponent<CanvasGroup>();
		}

		public void PopIn(bool animate = true)
		{
			LeanTween.cancel(gameObject);

			StartScale = 0;
			TargetScale = 1;

			if (_canvasGroup != null)
			{
				_canvasGroup.interactable = true;
				_canvasGroup.blocksRaycasts = true;
			}

			_isClosing = false;

			gameObject.SetActive(true);
			// Clears an earlier PopOut's destroy or deactivate callback so it cannot run after
			// popping in.
			TweenComplete = null;
			
			if (animate)
			{
				Run(PopInTime, LeanTweenType.easeOutElastic);
			}
			else
			{
				// Without animation the scale jumps straight to full size.
				transform.localScale = new Vector3(TargetScale, TargetScale, TargetScale);
			}
		}

		private void AutoPopOut()
		{
			PopOut(DestroyAfterwards);
		}

		public void PopOut(bool destroyAfterwards = false)
		{
			// Cancelling stops a scheduled automatic pop-out from firing again later.
			CancelInvoke("AutoPopOut");
			LeanTween.cancel(gameObject);

			StartScale = 1;
			TargetScale = 0;

			if (_canvasGroup != null)
			{
				// Only raycast blocking is turned off; interactable keeps its value.
				_canvasGroup.blocksRaycasts = false;
			}

			_isClosing = true;

			if (destroyAfterwards)
			{
				TweenComplete = SelfDestruct;
			}
			else
			{
				TweenComplete = SetInactive;
			}
			Run(PopOutTime, LeanTweenType.easeInElastic);
		}

		private void SelfDestruct()
		{
			_isClosing = false;
			// Unity defers Destroy to the end of the frame, so the delegate still receives a live
			// reference.
			GameObject.Destroy(gameObject);
			if (DisappearedDelegate != null) DisappearedDelegate(this);
		}

		private void SetInactive()
		{
			_isClosing = false;
			gameObject.SetActive(false);
			if (DisappearedDelegate != null) DisappearedDelegate(this);
		}

		public bool IsClosing()
		{
			return _isClosing;
		}
	}
}
