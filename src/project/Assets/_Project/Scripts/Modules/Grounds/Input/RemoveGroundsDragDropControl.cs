/*
 * Gives the drag-drop system a RemoveGroundDragInputMode when a drag starts. It passes on the
 * removal set it was built with, so the drag mode and the mode that began the drag share one
 * collection.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Grounds.Input
{
	public class RemoveGroundsDragDropControl : DragDropControle
	{
		private readonly HashSet<GroundDataProvider> _toRemove;

		public RemoveGroundsDragDropControl(object draggedObject, HashSet<GroundDataProvider> toRemove) : base(draggedObject)
		{
			_toRemove = toRemove;
		}

		public override DragDropInputMode CreateInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image icon)
		{
			return new RemoveGroundDragInputMode(manager, messageBus, draggedObject, icon, this, _toRemove);
		}
	}
}
