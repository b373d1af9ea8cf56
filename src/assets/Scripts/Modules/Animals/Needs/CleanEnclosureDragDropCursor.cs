/*
 * A drag cursor for cleaning an enclosure. From five seconds after Awake, it shows a tutorial
 * drag-hand hint every five seconds until the first drag cancels the repeat. When the pointer
 * enters it while another object is pressed, it ends that object's drag and begins a drag on
 * itself. A click that is not part of a drag shows the hint once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care {

	public class CleanEnclosureDragDropCursor : DragDropCursor, IPointerEnterHandler, IPointerClickHandler {

		void Awake() {
			InvokeRepeating("ShowDragHint", 5, 5);
		}

		void ShowDragHint() {
			EffectsHelper.ShowTutorialDragHand(transform.position);
		}

		public override void OnDrag(PointerEventData eventData) {
			base.OnDrag(eventData);
			CancelInvoke("ShowDragHint");
		}

		public void OnPointerEnter(PointerEventData eventData) {
			if(eventData.pointerPress != null && eventData.pointerPress != gameObject) {
				//re-create drag
				ExecuteEvents.Execute<IEndDragHandler>(eventData.pointerDrag, eventData, ExecuteEvents.endDragHandler);
				// pointerDrag is switched before BeginDrag runs, so that later drag events from
				// this pointer go to this cursor instead of the object that was pressed.
				eventData.pointerDrag = gameObject;
				ExecuteEvents.Execute<IBeginDragHandler>(gameObject, eventData, ExecuteEvents.beginDragHandler);
			}
		}

		public void OnPointerClick(PointerEventData eventData) {
			if(!eventData.dragging) {
				EffectsHelper.ShowTutorialDragHand(transform.position);
			}
		}
	}
}
