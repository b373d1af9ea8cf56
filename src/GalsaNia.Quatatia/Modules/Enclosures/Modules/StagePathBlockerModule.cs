/*
 * Blocks paths inside an enclosure's stage around an object placed there. Barricades come either
 * from a rectangle around the object's occupied cells shrunk by 0.3, or from supplied segments
 * moved to the object's cell. Assigning EnclosureEntity removes them from the previous stage and
 * creates them in the new one, and every move, rotation or deformation rebuilds them.
 */
using System.Collections.Generic;
using Horde;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Enclosures.Modules
{
	public class StagePathBlockerModule : IGameEntityModule, IEnclosureObjectModule, ISpatialStateListener
	{
		private EnclosureStageModule _stageModule;
		private Barricade[] _barricades;
		private GameEntity _enclosureEntity;
		private List<LineSegment2D> _barricadeDefinitions;

		/// <summary>
		/// Segments are relative to the owner's cell; null means a shrunk box around the footprint
		/// is used instead.
		/// </summary>
		public StagePathBlockerModule(List<LineSegment2D> barricades = null)
		{
			_barricadeDefinitions = barricades;
		}

		public GameEntity Owner { get; set; }

		public GameEntity EnclosureEntity
		{
			get { return _enclosureEntity; }
			set
			{
				// Reassigning the same enclosure does nothing, so barricades are not duplicated.
				if (_enclosureEntity == value) return;
				if (_enclosureEntity != null)
				{
					var stage = _stageModule.Stage;
					stage.RemoveBarricades(_barricades);
					_barricades = null;
				}
				_enclosureEntity = value;
				if (_enclosureEntity != null) {
					_stageModule = _enclosureEntity.GetModule<EnclosureStageModule>();
					if (_barricades == null) RenewBarricades();
				}
			}
		}

		private void RenewBarricades()
		{
			// Does nothing until an enclosure stage module is known; old barricades are removed
			// before new ones are created.
			if (_stageModule != null) {
				if(_barricades != null) _stageModule.Stage.RemoveBarricades(_barricades);
				if (_barricadeDefinitions == null)
					_barricades = _stageModule.Stage.CreateBarricadesAround(new Vectrics.Rectangle2D(Owner.Spatial.OccupiedCells.Bounds).Expanded(-0.3f));
				else {
					int len = _barricadeDefinitions.Count;
					_barricades = new Barricade[len];
					for (var ind = 0; ind < len; ind++) {
						_barricades[ind] = _stageModule.Stage.CreateBarricade(_barricadeDefinitions[ind].Translated(Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y));
					}
				}
			}
		}

		public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
		{
			RenewBarricades();
		}

		public void OnSpatialRotated(IEnumerable<Cell> oldOccupiedCells, float rotation)
		{
			RenewBarricades();
		}

		public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
		{
			RenewBarricades();
		}
	}
}
