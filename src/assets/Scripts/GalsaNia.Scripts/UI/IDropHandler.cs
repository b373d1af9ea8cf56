/*
 * Drop target callbacks: check and perform a drop, react to pointer enter and exit, and to drag
 * start and stop.
 */
using UnityEngine.EventSystems;

namespace GalsaNia.Scripts.UI
{
	public interface IDropHandler
	{
		bool CheckDrop();
		void Drop();

		void PointerEntered(PointerEventData eventData);
		void PointerExited(PointerEventData eventData);

		void DragStarted();
		void DragStopped();
		
	}
}
