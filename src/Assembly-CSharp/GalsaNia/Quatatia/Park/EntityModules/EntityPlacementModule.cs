/*
 * Adds a move button to an entity's context menu, which switches input to a placement mode for
 * Owner. Rotatable chooses RotateAndPlaceInputMode over MoveEntityInputMode.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public class EntityPlacementModule : IGameEntityModule, IContextMenuButtonProvider
	{
		private readonly IInputManager _manager;
		public readonly bool Rotatable;
        private IMessageBus _bus;
	    /// <summary>
	    /// Used only by the non-rotatable move mode; the rotate mode always gets 1.
	    /// </summary>
	    private int _stepSize;

        public EntityPlacementModule(IInputManager manager, bool rotatable, IMessageBus bus, int stepSize = 1)
		{
			_manager = manager;
			Rotatable = rotatable;
            _bus = bus;
		    _stepSize = stepSize;
		}

        #region Entity
		public GameEntity Owner { get; set; }
		#endregion

		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
		{
			// Subclasses can disable the button through MoveEnabled. Its priority is -5.
			yield return new ContextMenuButtonConfig
			{
				Icon = "icon_drehen_verschieben",
				CloseOnClick = true,
				ClickDelegate = MoveEntity,
				Priority = -5,
				ToolTip = Loca.Get("move_entity"),
				Enabled = MoveEnabled
			};
		}

        protected virtual bool MoveEnabled
        {
            get { return true; }
        }

		private void MoveEntity(ContextMenuButton button)
		{
			StartPlacementMode();
		}

        public void StartPlacementMode()
	    {
	        // The current input mode is stopped before the placement mode starts.
	        _manager.StopInputMode();
		    _manager.StartInputMode(!Rotatable
		        ? new MoveEntityInputMode(Owner, false, true, _stepSize)
		        : new RotateAndPlaceInputMode(Owner, false, true, 1));
		}
	}
}
