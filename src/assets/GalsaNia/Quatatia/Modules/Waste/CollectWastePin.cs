/*
 * Supplies the drag data for a pin that starts waste collection. A drag uses a new
 * CollectWasteControl wrapping this pin, the CleanGarbage cursor and the icon named kehrschaufel,
 * and the pin itself is the drag source that WasteDataProvider.HandleDragOver checks for.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Scripts.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Waste
{
    class CollectWastePin : Pin, IDragObjectDataProvider
    {
        public DragDropControle DragControle
        {
            // A new control is built on every read.
            get { return new CollectWasteControl(this); }
        }

        public DragCursorType DragCursorType
        {
            get { return DragCursorType.CleanGarbage; }
        }

        public Transform DragObjectPosition
        {
            get { return transform; }
        }

        public object DragSource
        {
            get { return this; }
        }

        public bool MayDrag
        {
            get { return true; }
        }

        public Sprite Sprite
        {
            get { return IconUtils.GetIcon("kehrschaufel"); }
        }
    }
}
