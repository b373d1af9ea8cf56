/*
 * Gives an enclosure its own Stage, sized to the bounds of its occupied cells and registered with
 * the stage manager when the owner is set. The border tiles are walked corner to corner to place
 * fence barricades along the outline. Reset rebuilds the fences and the navigation region after a
 * shape change or a finished move. The stage is active only while the entity is idle, and holding
 * the enclosure down starts an attract-animals input mode.
 */
using System.Collections.Generic;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Helper;
using System.Linq;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Park.EntityModules;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Enclosures.Modules
{
	public class EnclosureStageModule : IGameEntityModule, IGameEntityStateListener, System.IDisposable, IEntityHeldDownHandler
	{
		private Stage _stage;
		private IStageManager _stageManager;
		private List<Horde.Barricade> _barricades;
		private GameEntity _owner;

		private BorderModule _borderModule;
		private IInputManager _inputManager;

		public Stage Stage => _stage;

		/// <summary>
		/// Step from a border tile to the next, looked up by tile type while walking an outline; a
		/// type without an entry throws KeyNotFoundException.
		/// </summary>
		private Dictionary<int, Offset> _next = new Dictionary<int, Offset>() {
			{0, new Offset(0, 0) },
			{32, new Offset(1, 0)},
			{16, new Offset(0, 1) },
			{64, new Offset(0, -1) },
			{128, new Offset(-1, 0) },
			{2, new Offset(1, 0) },
			{1, new Offset(0, 1) },
			{4, new Offset(0, -1) },
			{8, new Offset(-1, 0) },
			{6, new Offset(0, -1) },
			{3, new Offset(1, 0) },
			{12, new Offset(-1, 0) },
			{9, new Offset(0, 1) },
		};

		/// <summary>
		/// Point within a tile, by tile type, where a fence segment starts or ends; GetLocalPos
		/// adds it to the tile's x and y.
		/// </summary>
		private Dictionary<int, Vector2D> _cellPos = new Dictionary<int, Vector2D>() {
			{0, (new Vector2D(0.5f, 0.5f))},
			{32, (new Vector2D(1f, 1f))},
			{16, (new Vector2D(0f, 1f))},
			{64, (new Vector2D(1f, 0f))},
			{128, (new Vector2D(0f, 0f))},
			{6, (new Vector2D(1f, 1f))},
			{3, (new Vector2D(0f, 1f))},
			{12, (new Vector2D(1f, 0f))},
			{9, (new Vector2D(0f, 0f))}
		};

		public EnclosureStageModule(IStageManager stageManager, BorderModule borderModule, IInputManager inputManager)
		{
			this._stageManager = stageManager;
			this._borderModule = borderModule;
			this._barricades = new List<Horde.Barricade>();
			this._inputManager = inputManager;
		}

		/// <summary>
		/// Setting a non-null owner creates and registers a new stage and its barricades, so the
		/// owner needs its spatial module and occupied cells in place first.
		/// </summary>
		public GameEntity Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				_owner = value;
				if(_owner != null)
				{
					_stage = new Stage(new Vectrics.Rectangle2D(_owner.Spatial.OccupiedCells.Bounds));
					_stageManager.RegisterStage(_owner, _stage);
					CreateBarricades();
				}
			}
		}

		/// <summary>
		/// Repeatedly picks a tip or corner tile and follows Next around the closed outline back to
		/// it. It adds one fence from the previous tip or corner to each new one reached. The loop
		/// stops when no tiles remain or none left is a tip or corner.
		/// </summary>
		private void CreateBarricades()
		{
			TileChunk chunk = _borderModule.GetChunk();

			if (chunk == null)
				return;
			chunk.removeAll(0);
			do
			{
				Tile first = chunk.tiles.Where(tile => tile.isTip() || tile.isCorner()).FirstOrDefault();
				if (first == null)
					return;
				Tile p = first;
				Tile t = first;
				do
				{
					p = Next(p, chunk);
					if (p.isCorner() || p.isTip())
					{
						var s = GetLocalPos(p);
						var e = GetLocalPos(t);
						this._barricades.Add(this._stage.CreateFence(new LineSegment2D(
							s,
							e
						)));
						t = p;
					}
					// Removing visited tiles keeps later passes from starting on an outline
					// already traced.
					chunk.removeTile(p.x, p.y);
				} while (p != first);
			} while (chunk.tiles.Count > 0);
		}

		Vector2D GetLocalPos(Tile tile)
		{
			var offset = _cellPos[tile.type];
			return new UnityEngine.Vector3(tile.x + offset.X, 0, tile.y + offset.Y).V2();
		}

		private Tile Next(Tile tile, TileChunk chunk)
		{
			Offset offset = _next[tile.type];
			return chunk.getTile(tile.x + offset.X, tile.y + offset.Y);
		}

		private void RemoveBarricades()
		{
			foreach(var barricade in _barricades)
			{
				_stage.RemoveBarricade(barricade);
			}
			_barricades.Clear();
		}

		/// <summary>
		/// Called after a shape change, as by ExtendEnclosureRequest, and when a move ends.
		/// </summary>
		public void Reset()
		{
			RemoveBarricades();
			CreateBarricades();
			UpdateNavRegion();
		}

		private void UpdateNavRegion()
		{
			_stage.UpdateNavRegion(new Vectrics.Rectangle2D(_owner.Spatial.OccupiedCells.Bounds));
		}

		public void AddTracker(string name, Horde.Game.Tracking.Tracker tracker)
		{
			_stage.AddTracker(name, tracker);
		}

		public void StopTracker(string name)
		{
			var t = _stage.GetTracker(name);
			if(t != null)
			{
				t.Stop();
			}
		}

		/// <summary>
		/// A Move-to-Idle transition rebuilds barricades at the new position; any non-idle state
		/// deactivates the stage.
		/// </summary>
		public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
		{
			if(_stage != null)
			{
				if (oldState == GameEntityState.Move && newState == GameEntityState.Idle) {
					Reset();
				}
				_stage.Active = newState == GameEntityState.Idle;
			}
		}

		/// <summary>
		/// Clearing _stage makes a second call do nothing.
		/// </summary>
		public void Dispose()
		{
			if(_stage != null)
			{
				_stageManager.RemoveStage(Owner, _stage);
				_stage = null;
			}
		}

		/// <summary>
		/// Injects the held cell before starting the attract-animals mode.
		/// </summary>
		public void EntityHeldDown(Cell cell) {
			_inputManager.InjectCurrentCell(cell);
			_inputManager.StartInputMode(new AttractAnimalsInputMode(this, _inputManager));
		}

		private struct Offset
		{
			public int X;
			public int Y;
		
			public Offset(int x, int y)
			{
				X = x;
				Y = y;
			}
		}
	}
}
