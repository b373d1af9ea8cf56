using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
    /// <summary>
    /// A scroll view whose input can be turned off (<see cref="InputDisable"/>), so that only the list of the window
    /// or popup in front can be swiped.
    /// </summary>
    public class WrappedScrollView : ScrollRect
    {
        public bool InputDisable;

        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (!InputDisable)
            {
                base.OnBeginDrag(eventData);
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (!InputDisable)
            {
                base.OnDrag(eventData);
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (!InputDisable)
            {
                base.OnEndDrag(eventData);
            }
        }
    }
}
