/*
 * Adds rotation to entity placement. Rotate turns the entity and keeps its anchor cell, then
 * renews the highlights and arrows like any other move. On commit it announces the rotated
 * footprint before the base commit. On cancel it undoes the rotation before the base class moves
 * the entity back to the start cell.
 */
using UnityEngine;

using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Park;

using GalsaNia.Quatatia.Input.Scripts;


namespace GalsaNia.Quatatia.Input
{
	public class RotateAndPlaceInputMode : MoveEntityInputMode, IRotationInputMode
	{
		private GameObject 	_gameObject;
		private float 		_initialRotation;

		public RotateAndPlaceInputMode( GameEntity entity, bool drag, bool discardFirstInvalidMsg = false, int stepSize = 1, bool shouldZoom = true, bool shouldRevert = true ) 
			: base( entity, drag, discardFirstInvalidMsg, stepSize, shouldZoom, shouldRevert )
		{
			_gameObject = ( entity.Renderer as MeshRenderModule ).PrefabInstance;
			// The rotation at creation is the value that cancel returns to.
			_initialRotation = _entity.Spatial.Rotation;
		}

		public virtual bool ShowRotateButton
		{
			get
			{
				return true;
			}
		}

		public void Rotate( float degree, bool visualize = true )
		{
			// The anchor cell is captured before rotating and passed to MoveTo afterwards. MoveTo
			// also applies its step-size adjustment and clamps negative coordinates to 0.
			var cell = _entity.Spatial.Cell;
			_entity.Spatial.RotateAround( 0, 0, degree );

			MoveTo(cell);

			RenewInvalidCells();
			RenewArrows();

			if( visualize )
			{
				ShowRotationEffect( _entity.Spatial.Rotation );
				ShowMessages( _entity.Spatial.Cell );
			}
		}

		protected override void CommitInternal()
		{
			var rotatedCells = _entity.Spatial.OccupiedCells;
			// The footprint is read before base.CommitInternal publishes the moved message, so the
			// rotation message is published first.
			ServiceLocator.Instance.GetService< IMessageBus >().Publish(new EntityRotatedMessage(this, this._entity, rotatedCells ) );

			base.CommitInternal();
		}

		protected override void CancelInternal()
		{
			if( _initialRotation != _entity.Spatial.Rotation )
			{
				var cell = _entity.Spatial.Cell;
				// The entity is rotated by the difference; for example, an initial 0 and a current
				// 270 rotate it by -270.
				_entity.Spatial.RotateAround( 0, 0, _initialRotation - _entity.Spatial.Rotation );

				MoveTo( cell );
			}

			base.CancelInternal();
		}
	}


}
