/*
 * Interactive mode for growing an enclosure by one 4x4 block. A temporary entity with a placement
 * module stands in for the block, and every hover, click or move is snapped to a precomputed set
 * of border cells around the enclosure. While the mode runs, the enclosure is previewed with the
 * block's cells added. It is restored from snapshots taken in the constructor on cancel or on a
 * failed balance check. Committing executes an ExtendEnclosureRequest and at once starts a fresh
 * mode for the same enclosure, which snapshots its cells as they stand at that point.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalsaNia.Quatatia.Modules.Enclosures.Extensions
{
	public class EnclosureExtensionInputMode : MoveEntityInputMode
	{
		private GameEntity _enclosure;
		/// <summary>
		/// Local cells of the enclosure at mode start, used by ResetEnclosure to undo the preview.
		/// </summary>
		private CellSet _originalCells;
		/// <summary>
		/// Candidate cells just outside the enclosure, filtered to a 4-cell grid by
		/// InitBorderCells; every cursor position is snapped to one of these.
		/// </summary>
		private CellSet _enclosureBorders;
		/// <summary>
		/// Occupied cells at mode start; the side tests below check against these, not the
		/// previewed shape.
		/// </summary>
		private CellSet _originalOccupiedCells;
		/// <summary>
		/// Block size in cells, also the grid step for border candidates and the basis of the shift
		/// in AdjustMoveTarget.
		/// </summary>
		private const int _extensionWidth = 4;
		private const int _extensionHeight = 4;
		private Cell _originalCell;
		private Cell _lastCell;
		private IBasePrice _enclosureExtensionPrice;
		private CellSet _extensionLocalCells;

		/// <summary>
		/// The preview entity is built in a static helper because it must exist before the base
		/// constructor runs. Snapshots are taken before InitBorderCells and MoveToStartPos, which
		/// read them and move the preview entity.
		/// </summary>
		public EnclosureExtensionInputMode(GameEntity enclosureEntity, Cell lastCell = null) : base(CreateExtensionEntity(enclosureEntity), false, true, 1, true, true)
		{
			_enclosureExtensionPrice = enclosureEntity.GetModule<EnclosureDataProvider>().Template.ExtensionPrice;
			_enclosure = enclosureEntity;
			_lastCell = lastCell;
			_originalCell = _enclosure.Spatial.Cell;
			_originalCells = _enclosure.Spatial.LocalCells.Clone();
			_originalOccupiedCells = _enclosure.Spatial.OccupiedCells.Clone();
			// Footprint of the block: a 4x4 set starting at 0,0, reused by every Spatial.Reset of
			// the preview entity.
			_extensionLocalCells = new CellSet(0, 0, _extensionWidth, _extensionHeight);
			InitBorderCells();
			MoveToStartPos();
		}

		public override bool ShouldScrollAtBorder => true;

		public override IBasePrice Price => _enclosureExtensionPrice;

		public GameEntity Enclosure => _enclosure;

		/// <summary>
		/// Picks the preview's start: near the cell of a previous commit if one was passed.
		/// Otherwise it takes the first border candidate whose adjusted placement reports no
		/// invalid cells, falling back to the first candidate. First() throws if there are no
		/// border candidates.
		/// </summary>
		private void MoveToStartPos()
		{
			Cell start;
			if (_lastCell != null) {
				start = GetValidCellNextToEnclosure(_lastCell);
			} else {
				start = _enclosureBorders.First();
				foreach (var pos in _enclosureBorders) {
					var cell = AdjustMoveTarget(pos);
					// Each candidate is tested by actually placing the preview entity there, since
					// validity comes from the placement module's view of the entity's current
					// cells.
					_entity.Spatial.Reset((float)cell.X, (float)cell.Y, _extensionLocalCells, 0);
					if (!_placableModule.GetInvalidCells(out _).Any()) {
						start = cell;
						break;
					}
			}
			}
			start = AdjustMoveTarget(start);
			// This final Reset replaces whatever trial position the search loops left behind.
			_entity.Spatial.Reset((float) start.X, (float) start.Y, _extensionLocalCells, 0);
		}

		private static GameEntity CreateExtensionEntity(GameEntity enclosureEntity)
		{
			var entity = new GameEntity();
			entity.Spatial = new SpatialModule(entity);
			var price = enclosureEntity.GetModule<EnclosureDataProvider>().Template.ExtensionPrice;
			entity.AddModule(new EnclosureExtensionPlacableModule(entity, (IInstanceManager) ServiceLocator.Instance.GetService(typeof(IInstanceManager)), (IBalanceProvider) ServiceLocator.Instance.GetService(typeof(IBalanceProvider)), price, (IExtensionManager) ServiceLocator.Instance.GetService(typeof(IExtensionManager))));
			return entity;
		}

		/// <summary>
		/// Keeps only bordering cells that lie on a 4-cell grid anchored at the enclosure's origin.
		/// Example: with the enclosure at X 6, moveX is -2, so a border cell at X 10 gives 8, a
		/// multiple of 4, and passes. Cells on the lower-X side need only an aligned Y, and cells
		/// on the lower-Y side only an aligned X. All other cells need both.
		/// </summary>
		private void InitBorderCells()
		{
			var originalBorderCells = _enclosure.Spatial.OccupiedCells.GetBorderingCells();
			_enclosureBorders = new CellSet();
			int moveX = -(_enclosure.Spatial.Cell.X % _extensionWidth);
			int moveY = -(_enclosure.Spatial.Cell.Y % _extensionHeight);
			foreach (var cell in originalBorderCells) {
				int extendedX = cell.X + moveX;
				int extendedY = cell.Y + moveY;
				if ((CellIsLeftOutside(cell) && extendedY % _extensionHeight == 0) ||
					(CellIsTopOutside(cell) && extendedX % _extensionWidth == 0) || 
				    extendedX % _extensionWidth == 0 && extendedY % _extensionHeight == 0) {
					_enclosureBorders.Add(cell);
				}
			}
		}

		/// <summary>
		/// True when the cell's X+1 neighbour belongs to the original enclosure, so the cell
		/// touches it from the lower-X side.
		/// </summary>
		private bool CellIsLeftOutside(Cell cell)
		{
			return _originalOccupiedCells.Contains(Cell.GetCell(cell.X + 1, cell.Y));
		}

		/// <summary>
		/// True when the cell's Y+1 neighbour belongs to the original enclosure, so the cell
		/// touches it from the lower-Y side.
		/// </summary>
		private bool CellIsTopOutside(Cell cell)
		{
			return _originalOccupiedCells.Contains(Cell.GetCell(cell.X, cell.Y + 1));
		}

		public override void Start()
		{
			base.Start();
			UpdatePreview();
		}

		/// <summary>
		/// Restores the enclosure first so earlier preview blocks don't pile up. It then adds the
		/// block's current occupied cells to show the enclosure as it would look extended.
		/// </summary>
		private void UpdatePreview()
		{
			ResetEnclosure();
			_enclosure.Spatial.AddGlobalOccupiedCells(_entity.Spatial.OccupiedCells);
		}

		private void ResetEnclosure()
		{
			_enclosure.Spatial.SilentMoveTo((float) _originalCell.X, (float) _originalCell.Y);
			// A fresh clone is handed over on every reset, so the snapshot object itself is never
			// given to the enclosure.
			_enclosure.Spatial.Reset((float) _originalCell.X, (float) _originalCell.Y, _originalCells.Clone());
		}

		/// <summary>
		/// The hover cell is snapped to the nearest border candidate before the base class sees it,
		/// and the preview is only rebuilt when the base reports a change.
		/// </summary>
		protected override void OnCurrentCellSet(Cell cell, bool changed)
		{
			cell = GetCellNextToEnclosure(cell);
			base.OnCurrentCellSet(cell, changed); 
			if (changed) UpdatePreview();
		}

		public override void OnClicked(Cell cell)
		{
			cell = GetCellNextToEnclosure(cell);
			base.OnClicked(cell);
			UpdatePreview();
		}

		/// <summary>
		/// Snaps the target to a border candidate, then shifts it to the block's origin.
		/// _referenceCell is written after base.MoveTo so it ends up holding the unshifted border
		/// cell.
		/// </summary>
		protected override void MoveTo(Cell moveTarget)
		{
			moveTarget = GetCellNextToEnclosure(moveTarget);
			var rawCell = Cell.GetCell(moveTarget.X, moveTarget.Y);
			moveTarget = AdjustMoveTarget(rawCell);
			base.MoveTo(moveTarget);
			_referenceCell = rawCell;
		}

		/// <summary>
		/// Like GetCellNextToEnclosure, but it only accepts candidates where the preview entity,
		/// placed at the adjusted position, has no invalid cells. It returns the unadjusted border
		/// cell, or the first candidate if none is valid. The preview entity is left at the last
		/// candidate tried, so the caller must place it again.
		/// </summary>
		private Cell GetValidCellNextToEnclosure(Cell cell)
		{
			Cell nearest = _enclosureBorders.First();
			double dist = double.MaxValue;
			foreach (var pos in _enclosureBorders) {
				var distance = pos.DistanceSqr(cell);
				var next = AdjustMoveTarget(pos);
				_entity.Spatial.Reset((float)next.X, (float)next.Y, _extensionLocalCells, 0);
				if (distance < dist && !_placableModule.GetInvalidCells(out _).Any()) {
					dist = distance;
					nearest = pos;
				}
			}
			return nearest;
		}
		
		/// <summary>
		/// Returns the border candidate with the smallest squared distance to the cell. On ties the
		/// earlier candidate wins, and with no candidates the input cell comes back unchanged.
		/// </summary>
		private Cell GetCellNextToEnclosure(Cell cell)
		{
			Cell nearest = cell;
			double dist = double.MaxValue;
			foreach (var pos in _enclosureBorders) {
				var distance = pos.DistanceSqr(cell);
				if (distance < dist) {
					dist = distance;
					nearest = pos;
				}
			}
			return nearest;
		}

		/// <summary>
		/// Turns a border cell into the block's origin. A cell on the lower-X side shifts 3 cells
		/// left so the 4-wide block ends against the enclosure; Y works the same way. Example:
		/// enclosure starting at X 10, border cell X 9, origin X 6, block covering 6 to 9.
		/// </summary>
		private Cell AdjustMoveTarget(Cell moveTarget)
		{
			int offsetX = 0;
			int offsetY = 0;
			if (CellIsLeftOutside(moveTarget))
				offsetX = -(_extensionWidth - 1);
			if (CellIsTopOutside(moveTarget))
				offsetY = -(_extensionHeight - 1);

			return Cell.GetCell(moveTarget.X + offsetX, moveTarget.Y + offsetY);
		}

		/// <summary>
		/// No arrows are shown in this mode; the base refresh is replaced with nothing.
		/// </summary>
		public override void RenewArrows()
		{
		}

		/// <summary>
		/// With enough balance, this shows the cost as floating text and executes the payment
		/// request at the block's center cell. It then starts a new extension mode seeded with the
		/// block's cell, so the next start lies near it. Otherwise a popup is shown and the preview
		/// is undone.
		/// </summary>
		protected override void CommitInternal()
		{
			var balanceProvider = (IBalanceProvider) ServiceLocator.Instance.GetService(typeof(IBalanceProvider));
			if (balanceProvider.HasSufficientBalance(Price) == PaymentFailure.None)
			{
				_bus.Publish(new ShowScrollingMessageMessage(this, "-" + Price.Amount, Color.red, _entity.Spatial.CenterCell, Vector2.zero, Price.GetIcon()));
				var command = new ExtendEnclosureRequest(_enclosure.GetModule<EnclosureDataProvider>(), Price, _entity.Spatial.CenterCell);
				var paymentManager = (IPaymentManager) ServiceLocator.Instance.GetService(typeof(IPaymentManager));
				paymentManager.ExecuteRequest(command);
		
				var inputManager = (IInputManager) ServiceLocator.Instance.GetService(typeof(IInputManager));
				inputManager.StartInputMode(new EnclosureExtensionInputMode(_enclosure, _entity.Spatial.Cell));
			} else {
				_bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("popup_insufficient_balance_text"), Loca.Get("popup_insufficient_balance_title"), "icon_attention"));
				ResetEnclosure();
			}
		}

		protected override void CancelInternal()
		{
			ResetEnclosure();
		}

		/// <summary>
		/// Disposes the temporary preview entity, which belongs to this mode alone.
		/// </summary>
		protected override void CleanUp()
		{
			base.CleanUp();
			_entity.Dispose();
		}
	}
}
