/*
 * One dirt patch that shrinks as the cleaning cursor is dragged over it and disappears after
 * RequiredTouches touches. A touch counts only while the care module is handling its need, and at
 * most once every half second of real time. The last touch deactivates the object and reports its
 * world position to the care module.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Enclosures;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care {

	public class DirtComponent : MonoBehaviour, ISceneDropHandler {

		const float TouchInterval = 0.5f;

		public Transform Dirt;
		public int RequiredTouches;

		int _touchesLeft;
		EnclosureNeedCareModule _enclosure;
		float _lastTouchTime;

		public void Init(EnclosureNeedCareModule enclosure) {
			_touchesLeft = RequiredTouches;
			_enclosure = enclosure;
			// Init restores the full touch count and scale, because pooled instances are reused
			// after shrinking.
			Dirt.localScale = new Vector3(1f, 1f, 1f);
		}

		public void OnDragOver(PointerEventData draggedEventData) {
			if(_enclosure.IsHandlingNeed && Time.realtimeSinceStartup - _lastTouchTime >= TouchInterval) {
				Touched();
				_lastTouchTime = Time.realtimeSinceStartup;
			}
		}

		void Touched() {
			_touchesLeft--;
			if(_touchesLeft <= 0) {
				gameObject.SetActive(false);
				_enclosure.DirtRemoved(transform.position);
			} else {
				// Scale is the fraction of touches left; for example, with 4 required and 2 left
				// it gives 0.5.
				float scale = (float)_touchesLeft / RequiredTouches;
				Dirt.localScale = new Vector3(scale, scale, scale);
			}
		}

		public void OnDragOut(PointerEventData draggedEventData) {
		}

		public bool OnDrop(PointerEventData pointerData) {
			return false;
		}

		public bool MayDrop(PointerEventData pointerData) {
			return _enclosure.IsHandlingNeed && Time.realtimeSinceStartup - _lastTouchTime >= TouchInterval;
		}
	}
}
