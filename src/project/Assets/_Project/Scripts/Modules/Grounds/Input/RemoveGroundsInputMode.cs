/*
 * Lets the player pick grounds for removal. A tap on a ground toggles it in a set of pending
 * removals and highlights its cells. Holding on a ground starts a drag that can toggle many
 * grounds. Only a commit calls CommitEntityRemoval on each chosen ground. RemoveGroundsUI shows
 * its panel when a ToggleRemoveGroundsUIMessage arrives, starts this mode, and ends it through its
 * commit or cancel buttons. Cell highlights and the on-screen hint are driven entirely by bus
 * messages.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Grounds.Input
{
	public class RemoveGroundsInputMode : InputMode
	{
		private readonly IMessageBus _bus;

		private const string HINT_TYPE = "hint_remove_grounds_input_mode";

		private readonly HashSet<GroundDataProvider> _toRemove;

		public RemoveGroundsInputMode(IMessageBus bus, HashSet<GroundDataProvider> toRemove = null)
		{
			_bus = bus;
			// A null argument starts with an empty selection. A passed set keeps the picks made
			// during a drag.
			_toRemove = toRemove ?? new HashSet<GroundDataProvider>();
		}

		public override bool ShouldScrollAtBorder
		{
			get { return true; }
		}

		public override bool IsHotZone(Cell cell)
		{
			return false;
		}

		public override void Start()
		{
			_bus.Publish(new ShowInvalidCellsMessage(this,
				_toRemove.SelectMany(e => e.Owner.Spatial.OccupiedCells)));
			_bus.Publish(new ShowHintMessage(this, new HintConfig(HINT_TYPE, Loca.Get(HINT_TYPE))));
		}

		public override void OnEntitySelected(GameEntity entity)
		{
			base.OnEntitySelected(entity);
			if (entity.HasModule<GroundDataProvider>())
			{
				var groundData = entity.GetModule<GroundDataProvider>();
				// A second tap on a chosen ground unselects it and removes its highlight.
				if (_toRemove.Contains(groundData))
				{
					_bus.Publish(new HideInvalidCellsMessage(this, entity.Spatial.OccupiedCells));
					_toRemove.Remove(groundData);
				}
				else
				{
					_bus.Publish(new ShowInvalidCellsMessage(this, entity.Spatial.OccupiedCells, false));
					_toRemove.Add(groundData);
				}
			}
		}

		public override void OnEntityHeldDown(GameEntity entity)
		{
			base.OnEntityHeldDown(entity);
			if (entity.HasModule<GroundDataProvider>())
			{
				// Passes this mode's own set, so grounds toggled during the drag land in the same
				// collection.
				var control = new RemoveGroundsDragDropControl(this, _toRemove);
				ServiceLocator.Instance.GetService<DragDropManager>()
					.DoDragDrop(this, IconUtils.GetIcon("einsammeln"), control, DragCursorType.Default);
			}
		}

		protected override void CancelInternal()
		{
			_bus.Publish(new HideHintMessage(this, HINT_TYPE));
		}

		protected override void CleanUp()
		{
			// Publishes an empty cell list to replace any highlighted cells.
			_bus.Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
		}

		protected override void CommitInternal()
		{
			_bus.Publish(new HideHintMessage(this, HINT_TYPE));
			// Grounds are removed only here; a cancel just drops the set.
			foreach (var groundData in _toRemove)
				groundData.CommitEntityRemoval();
		}
	}

	public class RemoveGroundsUI : UnityEngine.MonoBehaviour
	{
		public List<UnityEngine.GameObject> HideOnShow;

		private IMessageBus _bus;

		/// <summary>
		/// The bus subscription is made before the object deactivates itself, so the hidden panel
		/// can still react to toggle messages.
		/// </summary>
		private void Awake()
		{
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_bus.Subscribe<ToggleRemoveGroundsUIMessage>(OnToggleUI);
			gameObject.SetActive(false);
		}

		private void OnToggleUI(ToggleRemoveGroundsUIMessage obj)
		{
			ToggleVisible(obj.Show);
		}

		private void ToggleVisible(bool visible)
		{
			gameObject.SetActive(visible);
			// Each object in HideOnShow takes the opposite visibility to this panel.
			foreach (var go in HideOnShow)
				go.SetActive(!visible);
			if (visible)
				ServiceLocator.Instance.GetService<IInputManager>()
					.StartInputMode(new RemoveGroundsInputMode(_bus));
			else
				ServiceLocator.Instance.GetService<IInputManager>().StopInputMode();
		}

		/// <summary>
		/// Stopping with InputModeStop.Commit makes the active mode run CommitInternal, which
		/// removes the chosen grounds, before the panel hides.
		/// </summary>
		public void CommitRemoval()
		{
			ServiceLocator.Instance.GetService<IInputManager>().StopInputMode(InputModeStop.Commit);
			ToggleVisible(false);
		}

		public void CancelRemoval()
		{
			ServiceLocator.Instance.GetService<IInputManager>().StopInputMode();
			ToggleVisible(false);
		}
	}

	public class ToggleRemoveGroundsUIMessage : MessageBase
	{
		public ToggleRemoveGroundsUIMessage(object sender, bool show) : base(sender)
		{
			Show = show;
		}

		public bool Show { get; private set; }
	}
}
