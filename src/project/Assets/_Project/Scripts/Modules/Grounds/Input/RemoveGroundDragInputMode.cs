/*
 * Handles the drag phase of ground removal. As the pointer moves over cells, each ground entity it
 * passes is toggled in or out of a shared removal set, and bus messages highlight or unhighlight
 * that ground's cells. The set is the same HashSet instance that RemoveGroundsDragDropControl
 * received from RemoveGroundsInputMode, so a toggle made here also changes the selection of the
 * mode that started the drag. On Commit, a fresh RemoveGroundsInputMode is started with that set.
 * On Cancel, only the drag hint is hidden.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Grounds.Input
{
	public class RemoveGroundDragInputMode : DragDropDragMode
	{
		private readonly HashSet<GroundDataProvider> _toRemove;
		private readonly Park.IInstanceManager _instanceManager;
		/// <summary>
		/// Last ground entity that was toggled. It stops one ground from flipping back and forth on
		/// every cell change while the pointer stays over its cells.
		/// </summary>
		private GameEntity _lastEntity;

		private const string HINT_TYPE = "hint_remove_grounds_drag_mode";

		public RemoveGroundDragInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, DragDropControle controle,
			HashSet<GroundDataProvider> toRemove) : base(manager, messageBus, draggedObject, cursor, controle)
		{
			_toRemove = toRemove;
			_instanceManager = ServiceLocator.Instance.GetService<Park.IInstanceManager>();
		}

		public override void Start()
		{
			base.Start();
			// The set may already hold grounds picked before the drag began, so their cells are
			// highlighted again here.
			_messageBus.Publish(new ShowInvalidCellsMessage(this,
				_toRemove.SelectMany(e => e.Owner.Spatial.OccupiedCells)));
			_messageBus.Publish(new ShowHintMessage(this, new HintConfig(HINT_TYPE, Loca.Get(HINT_TYPE))));
		}

		public override void SetDown(bool down, Cell cell, GameEntity entity)
		{
			base.SetDown(down, cell, entity);
			if (down)
			{
				// On press, the cursor icon jumps to the pointer position on the in-game UI and
				// becomes the selected UI object.
				_cursorIcon.rectTransform.position = WorldGUIUtils.MousePosition("UI_Ingame");
				EventSystem.current.SetSelectedGameObject(_cursorIcon.gameObject);
			}
		}

		protected override void OnCellChanged(Cell cell)
		{
			base.OnCellChanged(cell);
			var entity = _instanceManager.Current.EntityManager.GetEntitiesAt(cell)
				.FirstOrDefault(e => e.HasModule<GroundDataProvider>());
			// Example: a ground covering four cells yields the same entity on each of them, so it
			// is toggled once, not four times. Cells with no ground leave _lastEntity unchanged,
			// so moving off a ground over empty cells and back onto it does not toggle it again.
			if (entity != null && entity != _lastEntity)
			{
				_lastEntity = entity;
				var groundData = entity.GetModule<GroundDataProvider>();
				if (_toRemove.Contains(groundData))
				{
					_messageBus.Publish(new HideInvalidCellsMessage(this, entity.Spatial.OccupiedCells));
					_toRemove.Remove(groundData);
				}
				else
				{
					_messageBus.Publish(new ShowInvalidCellsMessage(this, entity.Spatial.OccupiedCells, false));
					_toRemove.Add(groundData);
				}
			}
		}

		public override void Commit()
		{
			base.Commit();
			_messageBus.Publish(new HideHintMessage(this, HINT_TYPE));
			// Hands the set to a new RemoveGroundsInputMode; the grounds are removed only when
			// that mode commits.
			ServiceLocator.Instance.GetService<Core.Game.Input.IInputManager>()
				.StartInputMode(new RemoveGroundsInputMode(_messageBus, _toRemove));
		}

		public override void Cancel()
		{
			base.Cancel();
			_messageBus.Publish(new HideHintMessage(this, HINT_TYPE));
		}
	}
}
