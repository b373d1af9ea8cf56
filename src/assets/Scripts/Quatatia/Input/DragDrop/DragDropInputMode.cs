/*
 * Abstract base for drag input modes, holding state and helpers that delegate to the
 * DragDropControle. _draggedObject, _messageBus and _running are static, so every mode instance
 * shares them and the latest constructor or Start overwrites them. _manager and _controle belong
 * to each instance.
 */
using UnityEngine.EventSystems;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public abstract class DragDropInputMode : IInputMode
	{
		protected static object _draggedObject;
		protected DragDropManager _manager;
		protected static IMessageBus _messageBus;
		protected static bool _running;
		protected DragDropControle _controle;

		public DragDropInputMode (DragDropControle controle)
		{
			_controle = controle;
		}

		public object DraggedObject
		{
			get
			{
				return _draggedObject;
			}
		}
		public abstract void Cancel ();

		public abstract void Commit ();

		public abstract void OnClicked (Cell cell);

		public abstract void SetCurrentCell (Cell cell);

		public abstract void SetDown (bool down, Cell cell, GameEntity entity);
		public abstract void Start ();
		public abstract void OnDrag (PointerEventData eventData);
		public abstract void OnEndDrag (PointerEventData eventData);

		protected void HighlightObjects()
		{
			_controle.HighlightObjects ();
		}

		protected void ClearArrows()
		{
			// Publishes only while highlights are flagged as shown, then clears the flag, so
			// repeated calls publish once.
			if (_controle.HighlightsShown)
			{
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEntityHighlightArrowsMessage(this));
				_controle.HighlightsShown = false;
			}
		}

		public virtual void OnEntitySelected(GameEntity entity)
		{
		}

		public virtual bool IsHotZone(Cell cell)
		{
			return true;
		}

		public bool ShouldScrollAtBorder
		{ 
			get 
			{
				return _controle.ShouldScrollAtBorder;
			}
		}

		public virtual void OnEntityHeldDown(GameEntity entity)
		{
		}
	}
}
