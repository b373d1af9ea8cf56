/*
 * Per-drag settings object that DragDropManager uses as a factory for the input mode. Subclasses
 * can override CreateInputMode to supply another mode and HighlightObjects to mark targets, which
 * the mode calls on Start. Border scrolling defaults to on, and the mode's ClearArrows resets
 * HighlightsShown.
 */
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public class DragDropControle
	{
		private object _draggedObject;

		public DragDropControle (object draggedObject)
		{
			_draggedObject = draggedObject;
			ShouldScrollAtBorder = true;
		}

		public bool ShouldScrollAtBorder
		{
			get;
			set;
		}

		public bool HighlightsShown { get; set; }

		protected IEntityManager EntityManager {
			get {
				// Resolved through the service locator on every access, so it follows whichever
				// instance is current.
				return ServiceLocator.Instance.GetService<IInstanceManager> ().Current.EntityManager;
			}
		}

		public virtual DragDropInputMode CreateInputMode (DragDropManager manager, IMessageBus messageBus, object draggedObject, Image icon)
		{
			return new DragDropDragMode (manager, messageBus, draggedObject, icon, this);
		}

		public virtual void HighlightObjects ()
		{
		}
    }
}
