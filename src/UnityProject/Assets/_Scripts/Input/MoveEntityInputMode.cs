/*
 * Runs an interactive mode that moves a placed game entity around the grid by dragging, tapping a
 * cell or pressing move arrows, and ends in a commit or a cancel. The constructor marks the entity
 * non-interactable and subscribes to arrow clicks. Start records the start cell, shows a hint and
 * may zoom the camera, and a coroutine then finishes setup a frame later. Every move goes through
 * MoveTo and is followed by RenewInvalidCells and RenewArrows, which publish cell highlights and
 * arrow state on the message bus. CommitInternal and CancelInternal restore interactivity, and
 * CleanUp, which clears _started, stops any pending coroutine steps and removes the visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;

using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

using GalsaNia.Quatatia.Input.Scripts;


namespace GalsaNia.Quatatia.Input
{


	public class MoveEntityInputMode : InputMode, ICommittableInputMode, IPlacementInputMode
	{
		private const string HINT_TYPE = "hint_move";



		protected bool _started;
		protected PlacementButtonProvider _buttons;

		protected bool _invalid;
		protected readonly GameEntity _entity;
		protected readonly IPlacableModule _placableModule;

		private Cell _startCell;

		private bool _drag;

		protected IEnumerable< NotPlacableReason >	_invalidReasons;

		protected Cell _referenceCell;


		private bool _discardFirstInvalidMsg;

		protected IMessageBus _bus;
		private MessageSubscriptionToken _token;
		protected int _stepSize;

		private bool _shouldZoom;
        private bool _shouldRevert;

        protected bool _zoomEnabled;
        private float _zoomFactor;

		public MoveEntityInputMode(GameEntity entity, bool drag,
			bool discardFirstInvalidMsg = false, int stepSize = 1, bool shouldZoom = true, bool shouldRevert = true)
		{
			_shouldZoom = shouldZoom;
            _shouldRevert = shouldRevert;

			_placableModule 		= entity.GetModule< IPlacableModule >();
			_entity 				= entity;
			_drag 					= drag;
			_discardFirstInvalidMsg = discardFirstInvalidMsg;
			_stepSize				= stepSize;

			_entity.CurrentState = GameEntityState.Non_Interactable;

			var serviceLocator = ServiceLocator.Instance;
			_bus = serviceLocator.GetService< IMessageBus >();
			_token = _bus.Subscribe< MoveArrowClickedMessage >( OnMoveArrowClicked );
			_entityManager = serviceLocator.GetService< IInstanceManager >().Current.EntityManager;

            var zoomStrength = serviceLocator.GetService< ISettingsManager >().Settings.PlacementZoomStrength; 

            _zoomEnabled = ( zoomStrength != AutoZoomStrength.Disabled ); 
            // The factor is the setting's integer value divided by 3; a value of 3 gives a factor
            // of 1.
            _zoomFactor  = _zoomEnabled ? ( (int)zoomStrength ) / 3f : 0;

            _shouldZoom &= _zoomEnabled; 
            _shouldRevert &= _zoomEnabled; 
		}

		public virtual PlacementButtonProvider ButtonProvider
		{
			set
			{
				_buttons = value;
			}
		}

		public override bool ShouldScrollAtBorder { get { return true; } }

		/// <summary>
		/// _started is set before the MayStartPlacement check, so a refused start still stops the
		/// mode but skips the coroutine, the hint and the zoom. _startCell is the position that
		/// cancel returns to, and it is also the "from" cell in the moved message.
		/// </summary>
		public override void Start()
		{
			_started 	= true;
			_startCell	= _entity.Spatial.Cell;

			if( !_placableModule.MayStartPlacement() )
			{
				ServiceLocator.Instance.GetService< GalsaNia.Core.Game.Input.IInputManager >().StopInputMode( InputModeStop.OUTER_INTERRUPT );
				return;
			}

			var serviceLocator = ServiceLocator.Instance;
			var instance = serviceLocator.GetService< ICoroutineStarter >();
			instance.StartCoroutine( DelayedPostStart() );

			_bus.Publish( new ShowHintMessage( this, new HintConfig( HINT_TYPE, Loca.Get( HINT_TYPE ) ) ) );

			if( _placableModule.AdjustZoomToBounds )
			{
				var fitToSize = 0f;
				// Takes the longest side of any of the largest rectangles in the footprint.
				foreach( var rect in _entity.Spatial.OccupiedCells.GetLargestRectangles() )
				{
					if( rect.Width > fitToSize ) { fitToSize = rect.Width; };
					if( rect.Height > fitToSize ) { fitToSize = rect.Height; };
				}

				if( _shouldZoom )
				{
					// Worked example: a longest side of 4 on a 1.75 aspect screen gives 1.5 - 7/14
					// = 1.0, which is then scaled by the user's zoom factor. Larger entities give
					// a smaller value.
					fitToSize = 1.5f - ( ( fitToSize * Camera.main.aspect ) / 14f );
					fitToSize *= _zoomFactor;

					_bus.Publish( new ZoomCameraMessage( this, ZoomType.FIXED, fitToSize, true ) );
				}
			}
		}

		/// <summary>
		/// The first step waits until the end of the frame. The second waits 0.1 s of real time, so
		/// it is not affected by the game's time scale. Each step checks _started because CleanUp
		/// may have ended the mode while it waited.
		/// </summary>
		private IEnumerator DelayedPostStart()
		{
			yield return new WaitForEndOfFrame();
			if( _started )
			{
				var input = ServiceLocator.Instance.GetService< IInputManager >();
				// The input manager is pointed at the entity's cell, which ties the current touch
				// to the entity.
				input.HandledTouchX	= _entity.Spatial.Cell.X;
				input.HandledTouchY	= _entity.Spatial.Cell.Y;

				_placableModule.HighlightEntities();

				RenewInvalidCells();
				RenewArrows();

				// When the mode was opened by a tap rather than a drag, the placement problems are
				// reported at once unless the caller asked to suppress this first report.
				if( !_drag && !_discardFirstInvalidMsg )
				{
					ShowMessages( _entity.Spatial.Cell );
				}
			}

			yield return new WaitForSecondsRealtime( 0.1f );
			if( _started )
			{
				_placableModule.PlacementStarted();
			}
		}

		private void OnMoveArrowClicked( MoveArrowClickedMessage message )
		{
			// The direction components are truncated to int and multiplied by the step size; for
			// example, (1, 0) with a step size of 2 moves the entity two cells along X.
			MoveTo( _entity.Spatial.Cell.Translated( ( (int)message.Direction.x ) * _stepSize, ( (int)message.Direction.y ) * _stepSize ) );
			RenewInvalidCells();
			RenewArrows();
		}

		public virtual void RenewArrows()
		{
			// All four arrows are always requested, and the current invalid flag is passed along
			// for display.
			_bus.Publish( new ShowMoveArrowsMessage( this, _entity.Spatial.OccupiedCells, ShowMoveArrowsMessage.Direction.All, _invalid ) );
		}

		private ShowMoveArrowsMessage.Direction _GetNotBlockedDirecstions()
		{
			var direction = ShowMoveArrowsMessage.Direction.None;

			var bounds = _entity.Spatial.OccupiedCells.Bounds;

			if( !_VerticalBlocked( Cell.GetCell( bounds.X, bounds.Y - 1 ), bounds.Width ) )
			{
				direction |= ShowMoveArrowsMessage.Direction.North;
			}
			if( !_VerticalBlocked( Cell.GetCell( bounds.X, bounds.Y2 ), bounds.Width ) )
			{
				direction |= ShowMoveArrowsMessage.Direction.South;
			}
			if( !_HorizontalBlocked( Cell.GetCell( bounds.X - 1, bounds.Y ), bounds.Height ) )
			{
				direction |= ShowMoveArrowsMessage.Direction.West;
			}
			if( !_HorizontalBlocked( Cell.GetCell( bounds.X2, bounds.Y ), bounds.Height ) )
			{
				direction |= ShowMoveArrowsMessage.Direction.East;
			}

			return direction;
		}

		private bool _VerticalBlocked( Cell cell, int width )
		{
			for( int i = 0; i < width; i++ )
			{
				var entities = _entity.EntityManager.GetNonGroundEntitiesAt( Cell.GetCell( cell.X + i, cell.Y ) );
				if( entities.Where( entity => entity.CurrentState == GameEntityState.Interactable ).Any() )
				{
					return true;
				}
			}
			return false;
		}

		private bool _HorizontalBlocked( Cell cell, int height )
		{
			for( int i = 0; i < height; i++ )
			{
				var entities = _entity.EntityManager.GetNonGroundEntitiesAt( Cell.GetCell( cell.X, cell.Y + i ) );
				if( entities.Where( entity => entity.CurrentState == GameEntityState.Interactable ).Any() )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The invalid cells are computed again here, which also refreshes _invalidReasons. If any
		/// cell is invalid the callback gets false straight away and the user is never asked.
		/// </summary>
		public void ConfirmPlacement( PlacementConfirmed callback )
		{
			var invalidCells = _placableModule.GetInvalidCells( out _invalidReasons );

			if( !invalidCells.Any() )
			{
				_placableModule.GetUserConfirmation( callback );
			}
			else
			{
				callback( false );
			}
		}

		protected override void CommitInternal()
		{
			// The module commits first and the data provider second, and only then does the entity
			// become interactable again. The moved message carries both the recorded start cell
			// and the final cell.
			_placableModule.PlacementCommit();

			_entity.GetModule< IGameEntityDataProvider >().CommitUpdate();
			_entity.CurrentState = GameEntityState.Interactable;

			_bus.Publish( new Park.Messages.GameEntityMovedMessage( this, _entity, _startCell, _entity.Spatial.Cell ) );
		}

		protected override void CancelInternal()
		{
			// The entity is moved back only when its position changed, so an unmoved entity
			// receives no MoveTo call.
			if( _entity.Spatial.Cell != _startCell )
			{
				_entity.Spatial.MoveTo( _startCell );
			}
			_entity.CurrentState = GameEntityState.Interactable;

			_placableModule.PlacementCanceled();
		}

		protected override void CleanUp()
		{
			// Clearing _started makes any waiting DelayedPostStart step do nothing. Disposing the
			// token stops further arrow clicks from moving the entity.
			_started = false;

			ClearInValidCells();
			ClearArrows();

			_token.Dispose();

			_bus.Publish( new ShowEntityHighlightArrowsMessage( this ) );
			_bus.Publish( new HideHintMessage( this, HINT_TYPE ) );
		}

		protected void ClearInValidCells()
		{
			_bus.Publish( new ShowInvalidCellsMessage( this, Enumerable.Empty< Cell >(), true ) );
			_bus.Publish( new ShowValidCellsMessage( this, Enumerable.Empty< Cell >() ) );
			_bus.Publish( new ShowNeutralCellsMessage( this, Enumerable.Empty< Cell >() ) );
		}
		protected void ClearArrows()
		{
			_bus.Publish( new ShowMoveArrowsMessage( this, Enumerable.Empty< Cell >(), ShowMoveArrowsMessage.Direction.None, _invalid ) );

			// Zoom is reverted only if this mode could have zoomed on start.
			if ( _placableModule.AdjustZoomToBounds && _shouldRevert )
			{
				_bus.Publish( new ZoomCameraMessage( this, ZoomType.REVERT, 0.7f, true ) );
			}
		}

		protected virtual void ShowRotationEffect( float targetRotation )
		{
			_placableModule.ShowRotationEfect( targetRotation );
		}

		protected override void OnCurrentCellSet( Cell cell, bool changed )
		{
			base.OnCurrentCellSet( cell, changed );

			// Pointer moves are ignored until the mode has started, when the cell did not change,
			// and when no grab is in progress outside drag mode.
			if( !_started || !changed || ( _referenceCell == null && !_drag ) )
			{
				return;
			}

			Cell target;

			// The cell is snapped down to a multiple of the step size; for example, x = 7 with
			// step 2 becomes 6.
			int xDiff = cell.X % _stepSize;
			int yDiff = cell.Y % _stepSize;

			cell = cell.Translated( -xDiff, -yDiff, 0 );

			// A single-cell entity, or one being dragged with no grab point, jumps straight to the
			// pointer cell.
			if( _referenceCell == null || _entity.Spatial.OccupiedCells.Count <= 1 )
			{
				target = cell;
			}
			else
			{
				// Otherwise the entity moves by the pointer's delta from the grab point, which
				// keeps the grab offset. For example, with the reference at (5,5), the pointer at
				// (7,5) and the entity at (10,3), the entity moves to (12,3).
				target = _entity.Spatial.Cell.Translated( cell.X - _referenceCell.X, cell.Y - _referenceCell.Y );
			}
			_referenceCell = cell;

			MoveTo( target );
			RenewInvalidCells();
			RenewArrows();
		}

		public override void OnClicked( Cell cell )
		{
			base.OnClicked( cell );

			int xDiff = cell.X % _stepSize;
			int yDiff = cell.Y % _stepSize;

			cell = cell.Translated( -xDiff, -yDiff );

			MoveTo( cell );

			// A single-cell entity dropped on an invalid spot is moved to a free neighbour found
			// by DetermineNextCell. That second position is not checked again before the
			// highlights are renewed.
			if( _entity.Spatial.OccupiedCells.Count <= 1 )
			{
				var invalidCells = _placableModule.GetInvalidCells( out _invalidReasons );
				if( invalidCells.Any() )
				{
					cell = DetermineNextCell();
					MoveTo( cell );
				}
			}

			RenewInvalidCells();
			RenewArrows();

			ShowMessages( cell );
		}

		protected virtual void MoveTo( Cell moveTarget )
		{
			// This adds the remainder instead of subtracting it; for example, x = 3 with step 2
			// becomes 4. Callers that snap first pass remainders of 0.
			int offsetX = moveTarget.X % _stepSize;
			int offsetY = moveTarget.Y % _stepSize;

			moveTarget	= moveTarget.Translated( offsetX, offsetY );

			// Negative coordinates are clamped to 0 after the step adjustment.
			moveTarget = Cell.GetCell( Mathf.Max( 0, moveTarget.X ), Mathf.Max( 0, moveTarget.Y ) );

			_entity.Spatial.MoveTo( moveTarget );
		}

		/// <summary>
		/// This does nothing until ButtonProvider has been set, so _invalid and _invalidReasons
		/// keep their earlier values until then.
		/// </summary>
		protected virtual void RenewInvalidCells()
		{
			if( _buttons == null )
			{
				return;
			}

			var invalidCells = _placableModule.GetInvalidCells( out _invalidReasons );

			_invalid = invalidCells.Any();
			_buttons.ConfirmEnabled = !_invalid;

			// When the placement is invalid, the invalid cells are marked and the rest of the
			// footprint is shown as neutral. When it is valid, the whole footprint is marked
			// valid, the other layers are cleared and the confirm button is animated.
			if( _invalid )
			{
				_bus.Publish( new ShowInvalidCellsMessage( this, invalidCells, true ) );
				_bus.Publish( new ShowValidCellsMessage( this, Enumerable.Empty< Cell >() ) );

				var occupied = _placableModule.GetOccupiedCells();
				_bus.Publish( new ShowNeutralCellsMessage( this, occupied.Except( invalidCells ) ) );
			}
			else
			{
				_bus.Publish( new ShowValidCellsMessage( this, _placableModule.GetOccupiedCells() ) );
				_bus.Publish( new ShowInvalidCellsMessage( this, Enumerable.Empty< Cell >(), true ) );
				_bus.Publish( new ShowNeutralCellsMessage( this, Enumerable.Empty< Cell >() ) );

				_buttons.Animiate();
			}
		}

		public override bool IsHotZone( Cell cell )
		{
			// While dragging or holding a grab point every cell counts; otherwise only the
			// entity's own cells do.
			return _drag || _referenceCell != null || _entity.Spatial.OccupiedCells.Contains( cell );
		}

		public override void SetDown( bool down, Cell cell, GameEntity entity )
		{
			base.SetDown( down, cell, entity );

			// This ANDs with down, so the first release ends drag mode for the rest of this mode's
			// life.
			_drag &= down;

			// Releasing after a grab ends the grab and reports any placement problems at the
			// release cell.
			if( !down && _referenceCell != null )
			{
				_referenceCell = null;
				ShowMessages( cell );
			}

			if( down )
			{
				// A press on a hot cell, or directly on the entity, records the snapped grab point
				// that OnCurrentCellSet measures its deltas from.
				if( this.IsHotZone( cell ) || _entity == entity )
				{
					int offsetX = cell.X % _stepSize;
					int offsetY = cell.Y % _stepSize;

					_referenceCell = cell.Translated( -offsetX, -offsetY );
				}
			}

			// After any release, once the reasons have been computed at least once, the module is
			// told again that placement has started.
			if( !down && _invalidReasons != null )
			{
				_placableModule.PlacementStarted();
			}
		}

		protected void ShowMessages( Cell cell )
		{
			// One localized white scrolling message is shown per reason at the given cell,
			// followed by a single message that carries the whole set of reasons.
			var errorMessages = from each in _invalidReasons select new ShowScrollingMessageMessage( this, Loca.Get( each.Display ), Color.white, cell );

			foreach( var message in errorMessages )
			{
				_bus.Publish( message );
			}

			_bus.Publish( new NotPlacableReasonsShownMessage( this, _invalidReasons ) );
		}

		public IEnumerable< Cell > OccupiedCells
		{
			get { return _entity.Spatial.OccupiedCells; }
		}

		private static Cell[] _prevCells = new Cell[ 2 ];

		/// <summary>
		/// Differences between cells determines last drag direction.
		/// If it is moved forward, use it to predict next target.
		/// answer is 'next' if thats free.
		/// else just return some offset from current pos.
		/// </summary>
		/// <returns>The next cell.</returns>
		private Cell DetermineNextCell()
		{
			if( _prevCells[ 0 ] != null && _prevCells[ 1 ] != null )
			{
				var xDiff = _prevCells[ 1 ].X - _prevCells[ 0 ].X;

				if( xDiff != 0 )
				{
					xDiff = ( xDiff / Math.Abs( xDiff ) ) * _entity.Spatial.OccupiedCells.Bounds.Width;
				}
				var yDiff = ( _prevCells[ 1 ].Y - _prevCells[ 0 ].Y );

				if( yDiff != 0 )
				{
					yDiff = ( yDiff / Math.Abs( yDiff ) ) * _entity.Spatial.OccupiedCells.Bounds.Height;
				}

				var target = Cell.GetCell( _entity.Spatial.Cell.X + xDiff
					, _entity.Spatial.Cell.Y + yDiff );

				if( IsFree( target ) )
				{
					return target;
				}
				return DetermineNextFreeCell();
			}

			return DetermineNextFreeCell();
		}

		/// <summary>
		/// The candidates are tried in a fixed order: +Y by the footprint height, +X by its width,
		/// then -Y by its height. The -X candidate is returned without a check as the last resort.
		/// </summary>
		private Cell DetermineNextFreeCell()
		{
			var target = Cell.GetCell( _entity.Spatial.Cell.X
				, _entity.Spatial.Cell.Y + _entity.Spatial.OccupiedCells.Bounds.Height );
			if( IsFree( target ) )
			{
				return target;
			}

			target = Cell.GetCell( _entity.Spatial.Cell.X + _entity.Spatial.OccupiedCells.Bounds.Width
				, _entity.Spatial.Cell.Y );
			if( IsFree( target ) )
			{
				return target;
			}

			target = Cell.GetCell( _entity.Spatial.Cell.X
				, _entity.Spatial.Cell.Y - _entity.Spatial.OccupiedCells.Bounds.Height );
			if( IsFree( target ) )
			{
				return target;
			}

			return Cell.GetCell( _entity.Spatial.Cell.X - _entity.Spatial.OccupiedCells.Bounds.Width
				, _entity.Spatial.Cell.Y );
		}

		/// <summary>
		/// Checks every cell of the footprint's bounding box, with the given cell as its origin,
		/// against the module's blocked test.
		/// </summary>
		protected bool IsFree( Cell cell )
		{
			for( var xOffset = 0; xOffset < _entity.Spatial.OccupiedCells.Bounds.Width; xOffset++ )
			{
				for( var yOffset = 0; yOffset < _entity.Spatial.OccupiedCells.Bounds.Height; yOffset++ )
				{
					if( _placableModule.IsCellBlocked( Cell.GetCell( cell.X + xOffset, cell.Y + yOffset ) ) )
					{
						return false;
					}
				}
			}

			return true;
		}

		protected IEntityManager _entityManager;

		/// <summary>
		/// Moving an entity carries no price or shop item here; subclasses may override these.
		/// </summary>
		public virtual IBasePrice Price
		{
			get { return null; }
		}

		public virtual IShopItem ShopItem
		{
			get { return null; }
		}
	}


	/// <summary>
	/// Carries the set of placement problems that ShowMessages has just displayed.
	/// </summary>
	public class NotPlacableReasonsShownMessage : MessageBase
	{
		public NotPlacableReasonsShownMessage( object sender, IEnumerable< NotPlacableReason > reasons ) : base( sender )
		{
			Reasons	= reasons;
		}

		public IEnumerable< NotPlacableReason > Reasons { get; private set; }
	}
}
