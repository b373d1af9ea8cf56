/*
 * Keeps the list of game entities that belong to one enclosure and carries the enclosure's moves,
 * rotations and state changes over to them. Registering an entity points its
 * IEnclosureObjectModule instances at the enclosure and keeps ContainsAnimals current. Removing
 * the last animal clears the enclosure's care, food and play times. InitializeContainedEntities
 * fills the list by matching enclosure instance ids, and Owner must be set first because it writes
 * nav seeds through Owner's EnclosureStageModule. A rotation sets a flag that corrects the next
 * move, and raises OnStateChanged while the "Rotated" visual state reads true.
 */
using Assets.Scripts.Motion;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.EnclosureDeco;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Park;
using System;
using System.Collections.Generic;
using System.Linq;
using Vectrics;

public class EnclosureContainerModule : IDisposable, ISpatialStateListener, IGameEntityStateListener, IGameEntityModule, IVisualStateProvider
{
	/// <summary>
	/// Written into each contained entity's enclosure modules; kept apart from Owner, which
	/// supplies the spatial data and the stage module.
	/// </summary>
	private readonly GameEntity _entity;
	private EnclosureDataProvider _dataProvider;
	private readonly List<GameEntity> _containedObjects;
	private bool _disposed;
	/// <summary>
	/// Shared by all instances: raised in the constructor and lowered in the finalizer.
	/// </summary>
	public static int InstanceCount = 0;
    /// <summary>
    /// Set by OnSpatialRotated and read by the next OnSpatialMoved only, which clears it whether or
    /// not it applied the correction.
    /// </summary>
    private bool _rotationOffsetRequired;
    /// <summary>
    /// True only for the duration of the OnStateChanged call in OnSpatialRotated, so handlers
    /// asking HasVisualState("Rotated") see it.
    /// </summary>
    private bool _rotated;

	public EnclosureContainerModule(EnclosureDataProvider dataProvider, GameEntity entity, IMessageBus messageBus)
	{
		_entity = entity;
		_containedObjects = new List<GameEntity>();
        _dataProvider = dataProvider;
        ContainsAnimals = false;
		InstanceCount++;
	}

	public GameEntity Owner { get; set; }
    public bool ContainsAnimals { get; private set; }

    /// <summary>
    /// Runs lazily over the live list, so the caller must not register or unregister entities while
    /// enumerating the result.
    /// </summary>
    public IEnumerable<GameEntity> GetContainedObjectsByModule<T>()
    {
        foreach (var gameEntity in _containedObjects)
        {
            if (gameEntity.HasModule<T>())
            {
                yield return gameEntity;
            }
        }
    }

    public IEnumerable<T> GetContainedModules<T>()
    {
        foreach (var containedEntity in _containedObjects)
        {
            T module;
            if (containedEntity.HasModule(out module))
            {
                yield return module;
            }
        }
    }

	public bool ContainsObjectsOfType<T>()
	{
		var entityCount = _containedObjects.Count;
		for (var i = 0; i < entityCount; i++)
		{
			if (_containedObjects[i].HasModule<T>())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns a copy, so callers may register or unregister entities while iterating it.
	/// </summary>
	public IEnumerable<GameEntity> GetContainedObjects()
	{
	    return _containedObjects.ToList();
	}

    /// <summary>
    /// Entities are matched by comparing their EnclosureInstanceId with this enclosure's Id.
    /// Objects are registered first, then deco, then animals.
    /// </summary>
    public void InitializeContainedEntities(IEntityManager current)
    {
        var entities = current.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURE_OBJECTS);
        foreach (var entity in entities)
        {
            EnclosureObjectDataProvider dataProvider = entity.GetModule<EnclosureObjectDataProvider>();
            if (dataProvider.Data.EnclosureInstanceId == _dataProvider.Id)
            {
                RegisterContainedEntity(entity);
            }
        }
        {
            var entities2 = current.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURE_DECO);
            foreach (var entity in entities2)
            {
                EnclosureDecoDataProvider dataProvider = entity.GetModule<EnclosureDecoDataProvider>();
                
                if (dataProvider.Data.EnclosureInstanceId == _dataProvider.Id)
                {
                    RegisterContainedEntity(entity);
                }
            }
            {
                var animals = current.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS).ToList();
                {
                    // Each matching animal's cell centre becomes a nav seed. The stage's seed list
                    // is replaced even when no animal matches, leaving it empty.
                    var seeds = new List<Vector2D>();
                    foreach (var entity in animals)
                    {
                        AnimalDataProvider dataProvider = entity.GetModule<AnimalDataProvider>();
                        if (dataProvider.Data.EnclosureInstanceId == _dataProvider.Id)
                        {
                            RegisterContainedEntity(entity);
                            seeds.Add(entity.Spatial.Cell.CenterWorldPos().V2());
                        }
                    }
                    Owner.GetModule<EnclosureStageModule>().Stage.NavSeeds = seeds;
                }
            }
        }
     }

    public void RegisterContainedEntity(GameEntity entity)
    {
        // Registering twice is a no-op, so the enclosure modules are set only once per entity.
        if (_containedObjects.Contains(entity)) return;
        _containedObjects.Add(entity);
        foreach (var module in entity.GetModules<IEnclosureObjectModule>())
        {
            module.EnclosureEntity = _entity;
        }
        
        // ContainsAnimals only turns true here. Once true, later non-animal entities leave it
        // unchanged.
        if (!ContainsAnimals)
        {
            ContainsAnimals = entity.HasModule<AnimalDataProvider>();
        }
    }

    public void UnregisterContainedEntity(GameEntity entity)
    {
        // Removing an entity that is not in the list does nothing.
        if (!_containedObjects.Contains(entity)) return;
        _containedObjects.Remove(entity);
        foreach (var module in entity.GetModules<IEnclosureObjectModule>())
        {
            module.EnclosureEntity = null;
        }

        if (ContainsAnimals)
        {
            // The times are reset only when no remaining entity has an AnimalDataProvider.
            if (!_containedObjects.Any(e => e.HasModule<AnimalDataProvider>()))
            {
                _dataProvider.Data.CareTime = null;
                _dataProvider.Data.FoodTime = null;
                _dataProvider.Data.PlayTime = null;

                ContainsAnimals = false;
            }
        }
    }

    public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool explicitCall)
	{
		if (_disposed) return;
		if (explicitCall)
		{
		}
		_disposed = true;
	}

	public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
	{
	    // The contained entities move by the same cell delta as the enclosure. For example, a move
	    // from (3,4) to (5,4) shifts each one by (2,0).
	    var x = @new.X - old.X;
	    var y = @new.Y - old.Y;

	    // when we rotate we move one too much, so let's correct that
	    if (_rotationOffsetRequired && @new != Owner.Spatial.OccupiedCells.GetTopLeftCell())
	    {
	        // The correction applies only on the first move after a rotation, and only when the
	        // new cell isn't the top-left occupied cell. The top-left local cell's coordinates are
	        // then added to the delta.
	        var leftCell = Owner.Spatial.LocalCells.GetTopLeftCell();
	        x += leftCell.X;
	        y += leftCell.Y;
	    }
	    _rotationOffsetRequired = false;

	    foreach (SpatialModule container in _containedObjects.Select(each => each.Spatial))
	    {
	        container.Move(x, y);
	    }
	}

	public void OnSpatialRotated(IEnumerable<Cell> oldOccupiedCells, float rotation)
	{
	    _rotationOffsetRequired = true;
	    foreach (SpatialModule container in _containedObjects.Select(each => each.Spatial))
	    {
	        // Each contained entity turns by the same angle around (0,0). The position offset is
	        // left to the following OnSpatialMoved.
	        container.RotateAround(0, 0, rotation);
	    }
	    _rotated = true;
	    
        if (OnStateChanged != null)
		    OnStateChanged();

	    _rotated = false;
	}

	public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
	{
	}

	public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
	{
		foreach (var efector in _containedObjects)
		{
			// Every contained entity takes over the enclosure's new state.
			efector.CurrentState = newState;
		}
	}

	~EnclosureContainerModule()
	{
		// Decrements the shared instance count when an instance that was not disposed gets
		// finalized.
		Dispose(false);
		InstanceCount--;
	}

    public bool HasVisualState(string state)
    {
        // "Rotated" is the only state this provider reports, and any other name yields false.
        if (state == "Rotated")
        {
            return _rotated;
        }
        return false;
    }

    public event VisualStateChangedEvent OnStateChanged;
}
