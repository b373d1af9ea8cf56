/*
 * Attaches a map pin to a placed entity and works out where that pin floats in the world. In
 * default mode the pin sits above the barycenter of the entity's occupied cells. That value is
 * cached and only recomputed after one of the spatial callbacks marks it dirty. In any other mode
 * the pin follows the rendered prefab's transform, which the renderer init and deinit callbacks
 * set and clear. Showing and hiding go out as message-bus messages, and each is published only
 * when the pin UI's visibility check says the state would change. Owner must be set before ShowPin
 * or PinClicked is called.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Pins.Messages;
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.EntityModules
{
  /// <summary>
  /// Platzierten Objekten ein Pin hinzufügen.
  /// </summary>
  public class PinModule : IPinProvider, IGameEntityModule, IDisposable, ISpatialStateListener, IRenderListenerModule
  {
    /// <summary>
    /// Shared by every instance: the constructor increments it and Dispose decrements it, so it
    /// counts modules that have not yet been disposed.
    /// </summary>
    public static int InstanceCount = 0;

    /// <summary>
    /// Starts true so that the first default-position request computes the barycenter instead of
    /// returning the zero vector.
    /// </summary>
    private bool _spatialChanged = true;
    private IMessageBus _messageBus;
    private PinPosition _pinPosition;

    private float _offsetX = 0;
    private float _offsetY = 0;

    /// <summary>
    /// Holds a valid value only while _spatialChanged is false.
    /// </summary>
    private Vector3 _cachedDefaultPosition;

    private IInstanceManager _instanceManager;

    private Transform _transform;
    /// <summary>
    /// Tells whether _transform currently points at a live prefab instance.
    /// </summary>
    private bool _transformInitialized = false;

    public PinModule( IMessageBus messageBus, IInstanceManager instanceManager, PinPosition pinPosition = PinPosition.Default)
    {
      _messageBus = messageBus;
      _pinPosition = pinPosition;
      _instanceManager = instanceManager;

      InstanceCount++;
    }

    public void Dispose()
    {
      InstanceCount--;

      // Tells pin listeners that this provider is gone so they can drop what they hold for it.
      _messageBus.Publish<PinProviderRemovedMessage>( new PinProviderRemovedMessage( this ) );
    }

    public Vector3 GetPinPosition()
    {
      if (_owner == null)
      {
        return Vector3.zero;
      }

      if (_pinPosition == PinPosition.Default)
      {
        // If Spatial is null, the previous cache is returned (initially Vector3.zero) and the
        // dirty flag stays set, so the next call tries again.
        if (_spatialChanged && _owner.Spatial != null)
        {
          float barycenterX, barycenterZ;
          _owner.Spatial.OccupiedCells.CalcBarycenter( out barycenterX, out barycenterZ );

          // The height is fixed at 2. For example, a barycenter of (3.5, 4) gives a pin at (3.5,
          // 2, 4).
          _cachedDefaultPosition = new Vector3( barycenterX, 2, barycenterZ );
          _spatialChanged = false;
        }

        return _cachedDefaultPosition;
      }
      else
      {
        // The pin sits 0.5 above the prefab origin. Before the renderer is initialised, this
        // yields (0, 0.5, 0).
        Vector3 position = _transformInitialized ? _transform.position : Vector3.zero;
        position.y += 0.5f;

        return position;
      }
    }

    public float GetOffsetX()
    {
      return _offsetX;
    }

    public float GetOffsetY()
    {
      return _offsetY;
    }

    public void SetOffset(float x, float y)
    {
      _offsetX = x;
      _offsetY = y;
    }

    public virtual void PinClicked(PinConfig config)
    {
      // ToArray takes a snapshot of the handlers before any of them runs.
      var pinActionHandlers = Owner.GetModules<IPinActionHandler>().ToArray();

      foreach (var pinAction in pinActionHandlers)
      {
        pinAction.CommitPinAction(config);
      }

      // Removal happens only after every handler has committed its action.
      if (config.RemoveOnClick)
      {
        HidePin(config);
      }
    }

    public void UpdatePin(PinConfig config)
    {
      // Refreshes a pin as a hide followed by a show, so a changed config goes out through the
      // same two messages.
      HidePin(config);
      ShowPin(config);
    }

    public void ShowPin(PinConfig config)
    {
      var current = _instanceManager.Current;
      // The pin shows only when the current instance uses the owner's entity manager, and in a
      // park that is not the player's own only if the config allows it. Otherwise any visible copy
      // is hidden.
      if ((current.EntityManager != _owner.EntityManager) || (!current.IsOwn && !config.ShowInForeignPark))
      {
        HidePin(config);
        return;
      }

      // The provider is stamped onto the config before the visibility lookup and the message, both
      // of which receive the config.
      config.PinProvider = this;

      bool isAlreadyVisible = PinUIRenderManager.Instance.IsPinVisible(config);

      if (!isAlreadyVisible)
      {
        _messageBus.Publish<ShowPinMessage>( new ShowPinMessage( this, config ) );
      }
    }

    public virtual void HidePin(PinConfig config)
    {
      config.PinProvider = this;

      bool isVisible = PinUIRenderManager.Instance.IsPinVisible(config);

      if (isVisible)
      {
        _messageBus.Publish<HidePinMessage>( new HidePinMessage( this, config ) );
      }
    }

    public virtual void HideAllPins()
    {
      _messageBus.Publish<HideAllPinsMessage>( new HideAllPinsMessage( this, this ) );
    }

    public GameEntity Owner
    {
      get
      {
        return _owner;
      }
      set
      {
        _owner = value;

        // Clearing the owner hides every pin of this provider.
        if (_owner == null)
        {
          HideAllPins();
        }
      }
    }

    private GameEntity _owner;

    /// <summary>
    /// Each spatial callback only marks the cache dirty. The barycenter is recomputed on the next
    /// GetPinPosition.
    /// </summary>
    public void OnSpatialMoved( Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells )
    {
      _spatialChanged = true;
    }

    public void OnSpatialRotated( IEnumerable<Cell> oldOccupiedCells, float rotation )
    {
      _spatialChanged = true;
    }

    public void OnDeformed( IEnumerable<Cell> oldOccupiedCells )
    {
      _spatialChanged = true;
    }

    public void OnRendererInit()
    {
      // Casts the renderer to MeshRenderModule, so Owner must be set and must use that renderer
      // type by the time rendering starts.
      _transform = ((MeshRenderModule)Owner.Renderer).PrefabInstance.transform;
      _transformInitialized = true;
    }

    public void OnRendererDeInit()
    {
      _transform = null;
      _transformInitialized = false;
    }
  }
}
