/*
 * Keeps one Unity GameObject under this transform for each game entity on a given render layer of
 * the current park, driven by message bus events subscribed at Awake. Added entities are queued in
 * _toAdd and built on the next TimedUpdate from the IUpdater, while moves, rotations, deformations
 * and state changes adjust the transform or tear down and rebuild the visual children of the
 * existing object. Subclasses build visuals by overriding RecreateVisuals and calling
 * TryToApplyPrefab, which parks the container in _gameObjectsWaitingForPrefab when the prefab
 * isn't loaded yet, until a ResourceMessage from the PrefabRepository names it. A park switch or
 * app de-initialisation removes every mapped object; ParkSwitched then builds the new park's
 * entities at once.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Park.Scripts;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Quatatia.Park.EntityModules;
using Assets.Quatatia.Park.Messages;

internal class EntityRenderComponent : MonoBehaviour, IUpdatable
{
    public GameObject GameObjectBasePrefab;

    protected IMessageBus _eventBus;
    protected AnimationRepository _animationRepository;
    
    private IResourceManager _resourceManager;
    private PrefabRepository _prefabRepo;
    protected IServiceLocator _serviceLocator;
    protected string _layerName;

    private IInstanceManager _instanceManager;
    private IGameObjectPool _gameObjectPool;

    /// <summary>
    /// Entities accepted by OnEntityAdded but not yet built; TimedUpdate drains it, and
    /// RemoveGameEntity prunes it, so an entity removed before the next update never gets an
    /// object.
    /// </summary>
    private readonly List<GameEntity> _toAdd = new List<GameEntity>();
    /// <summary>
    /// Keyed by resource name; each list holds containers that asked for that prefab before it was
    /// loaded, so a single ResourceMessage serves all of them.
    /// </summary>
    private readonly Dictionary<string, List<GameObject>> _gameObjectsWaitingForPrefab = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// One object per entity; AddGameEntity checks it first, so an entity reported twice still gets
    /// a single GameObject.
    /// </summary>
    private Dictionary<GameEntity, GameObject> _objectsByEntity = new Dictionary<GameEntity, GameObject>();


    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Services are fetched before any subscription because every handler uses them; _layerName is
    /// assigned last, so an override that calls this first and then sets its own layer keeps that
    /// layer.
    /// </summary>
    protected virtual void Init()
    {
        _serviceLocator = ServiceLocator.Instance;
        _animationRepository = _serviceLocator.GetService<AnimationRepository>();
        _prefabRepo = _serviceLocator.GetService<PrefabRepository>();
        _resourceManager = _serviceLocator.GetService<IResourceManager>();
        _instanceManager = _serviceLocator.GetService<IInstanceManager>();
        _gameObjectPool = _serviceLocator.GetService<IGameObjectPool>();
        _eventBus = _serviceLocator.GetService<IMessageBus>();

        _eventBus.Subscribe<EntitiesAddedMessage>(OnEntityAdded);
        _eventBus.Subscribe<EntityMovedMessage>(OnEntityMoved);
        _eventBus.Subscribe<EntityRotatedMessage>(OnEntityRotated);
        _eventBus.Subscribe<EntitiesRemovedMessage>(OnEntityRemoved);
        _eventBus.Subscribe<EntityStateChangedMessage>(OnEntityStateChanged);
        _eventBus.Subscribe<EntityDeformedMessage>(OnEntityDeformed);
        _eventBus.Subscribe<ResourceMessage>(OnResourceMessage);
        _eventBus.Subscribe<ParkSwitchingMessage>(OnStartSwitch);
        _eventBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
        _eventBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp);

        // Registers with the updater so TimedUpdate is called; without it queued entities would
        // never be built.
        SetUpdater(_serviceLocator.GetService<IUpdater>());
        _layerName = "GameObject";
    }

    /// <summary>
    /// Pending work is dropped first, so neither the next TimedUpdate nor a late ResourceMessage
    /// rebuilds anything after teardown.
    /// </summary>
    protected virtual void OnDeInitializeApp(DeInitializeApplicationMessage message)
    {
        _toAdd.Clear();
        _gameObjectsWaitingForPrefab.Clear();

        // Keys are copied with ToArray because RemoveGameEntity removes from _objectsByEntity, and
        // changing a dictionary while enumerating it throws.
        foreach (var each in _objectsByEntity.Keys.ToArray())
        {
            RemoveGameEntity(each);
        }

        foreach (Transform child in transform)
        {
            if (child.gameObject.activeInHierarchy)
            {
                Destroy(child.gameObject);
            }
        }

        // Destroy only takes effect at the end of the frame, and inactive children are skipped by
        // the loop above; detaching unparents all of them right away.
        transform.DetachChildren();
        _objectsByEntity.Clear();
    }

    /// <summary>
    /// Same teardown as OnDeInitializeApp, but _toAdd and _gameObjectsWaitingForPrefab are left as
    /// they are.
    /// </summary>
    protected virtual void OnStartSwitch(ParkSwitchingMessage msg)
    {
        foreach (var each in _objectsByEntity.Keys.ToArray())
        {
            RemoveGameEntity(each);
        }

        foreach (Transform child in transform)
        {
            if (child.gameObject.activeInHierarchy)
            {
                Destroy(child.gameObject);
            }
        }

        transform.DetachChildren();
        _objectsByEntity.Clear();
    }

    protected virtual void OnParkSwitched(ParkSwitchedMessage obj)
    {
        _toAdd.Clear();

        // Only the layer is checked here, not the EntityManager, because the entities come
        // straight from the new park; they are built at once rather than on the next TimedUpdate.
        _toAdd.AddRange(obj.New.EntityManager.GetEntities().Where(each => each.Renderer.Layer == _layerName));

        foreach (var each in _toAdd)
        {
            AddGameEntity(each);
        }

        _toAdd.Clear();
    }

    private void OnEntityDeformed(EntityDeformedMessage obj)
    {
        RemoveAndRecreateVisuals(obj.Entity);
    }
   
    private void OnEntityAdded(EntitiesAddedMessage message)
    {
        foreach (var each in message.Entities)
        {
            // string.Equals also takes a null layer; entities from any EntityManager other than
            // the current instance's are ignored.
            if (string.Equals(each.Renderer.Layer, _layerName) && each.EntityManager == _instanceManager.Current.EntityManager)
            {
                _toAdd.Add(each);
            }
        }
    }

    private void OnEntityRotated(EntityRotatedMessage message)
    {
        // Enclosure containers rebuild their visuals after the transform update; other entities
        // only get position, scale and rotation refreshed.
        if (message.Entity.HasModule<EnclosureContainerModule>())
        {
            UpdatePositionOfEntity(message.Entity);
            RemoveAndRecreateVisuals(message.Entity);
        }
        else
        {
            UpdatePositionOfEntity(message.Entity);
        }       
    }

    private void OnEntityMoved(EntityMovedMessage message)
    {
        // Moves are ignored unless the current instance IsOwn and the entity is in the Normal
        // state.
        if (!_instanceManager.IsOwn || message.Entity.CurrentState != GameEntityState.Normal)
        {
            return;
        }

        if (message.Entity.HasModule<EnclosureContainerModule>())
        {
            UpdatePositionOfEntity(message.Entity);
            RemoveAndRecreateVisuals(message.Entity);
        }
        else
        {
            // For other entities only localPosition changes, taken from message.New; scale,
            // rotation and visuals stay as they are.
            var go = GetGameObjectByEntity(message.Entity);
            if (go != null)
            {
                go.transform.localPosition = message.New.ToWorldPos();
            }
        }
    }

    private void OnEntityRemoved(EntitiesRemovedMessage message)
    {
        foreach (var entity in message.Entities)
        {
            RemoveGameEntity(entity);
        }
    }

    private void OnEntityStateChanged(EntityStateChangedMessage message)
    {
        // Same IsOwn gate as OnEntityMoved; any state change rebuilds the whole visual.
        if (!_instanceManager.IsOwn)
        {
            return;
        }

        UpdateStateOfEntity(message.Entity);
    }

    private void OnResourceMessage(ResourceMessage message)
    {
        // Only resource messages sent by the PrefabRepository count; their SpriteName is the key
        // looked up in _gameObjectsWaitingForPrefab.
        if (message.Sender == _prefabRepo)
        {
            UpdatePrefabs(message.SpriteName, message.Entity);
        }
    }

    public void SetUpdater(IUpdater updater)
    {
        updater.AddUpdatable(this);
    }

    public virtual bool TimedUpdate(float dtime)
    {
        // Entities queued by OnEntityAdded since the last tick are built here in arrival order.
        if (_toAdd.Count > 0)
        {
            foreach (var gameEntity in _toAdd)
            {
                AddGameEntity(gameEntity);
            }

            _toAdd.Clear();
        }

        return true;
    }

    public bool OnFixedUpdate(float dtime)
    {
        return true;
    }

    private void RemoveGameEntity(GameEntity ge)
    {
        // Dropping it from _toAdd first covers an entity that was added and removed before
        // TimedUpdate ran.
        _toAdd.Remove(ge);

        GameObject go = GetGameObjectByEntity(ge);
        if (go != null)
        {
            // Visuals go before Destroy, so pooled children are returned to the pool instead of
            // dying with their parent.
            RemoveVisuals(go, ge);
            Destroy(go);
            _objectsByEntity.Remove(ge);
        }
    }

    private void AddGameEntity(GameEntity entity)
    {
        // Already mapped entities are skipped, which keeps ParkSwitched and TimedUpdate from
        // creating duplicates.
        if (_objectsByEntity.ContainsKey(entity))
        {
            return;
        }

        var go = CreateGOForEntity(entity);
        
        // Registered before visuals are built, so GetGameObjectByEntity already finds it while
        // RecreateVisuals and AddGameEntityComponents run.
        _objectsByEntity.Add(entity, go);

        UpdateTransformOfEntity(entity, go);
        RecreateVisuals(go, entity);

        AddGameEntityComponents(entity, go);
    }

    protected virtual void AddGameEntityComponents(GameEntity entity, GameObject o)
    {
    }

    private GameObject CreateGOForEntity(GameEntity entity)
    {
        // create objects relative to our transform
        var go = Instantiate(GameObjectBasePrefab, transform);
        // The base prefab must carry a GameEntityComponent at its root; the entity set on it is
        // how UpdatePrefabs and the input handlers get back from a visual child to its entity.
        go.name = entity.Renderer.SpriteName;
        go.isStatic = true;

        // set the gameobject (and the script) to the corresponding entity.
        go.GetComponent<GameEntityComponent>().GameEntity = entity;

        return go;
    }

    private void RemoveAndRecreateVisuals(GameEntity gameEntity)
    {
        var gameObject = GetGameObjectByEntity(gameEntity);

        if (gameObject != null)
        {
            RemoveVisuals(gameObject, gameEntity);
            RecreateVisuals(gameObject, gameEntity);
        }
    }

    private void UpdateStateOfEntity(GameEntity gameEntity)
    {
        RemoveAndRecreateVisuals(gameEntity);
    }

    private void RemoveVisuals(GameObject go, GameEntity gameEntity)
    {
        // Render listeners hear about teardown before any child is removed, matching
        // OnRendererInit at the end of ApplyPrefab.
        foreach (var listener in gameEntity.GetModules<IRenderListenerModule>())
        {
            listener.OnRendererDeInit();
        }

        MeshRenderModule module = gameEntity.Renderer as MeshRenderModule;

        // With no AutoAnimationController anywhere below, children go back to the pool after the
        // PrepareRemoveVisual hook; otherwise each child's pool, found by the child's name, is
        // destroyed together with the child.
        if (go.GetComponentInChildren<AutoAnimationController>() == null)
        {
            int childCount = go.transform.childCount;
            // Walks from the last child down so the remaining indices stay valid when a child
            // leaves this parent during the loop.
            for (int i = childCount-1; i >= 0; i--)
            {
                var childGo = go.transform.GetChild(i).gameObject;

                PrepareRemoveVisual(childGo.gameObject);

                _gameObjectPool.ReturnPrefabInstanceToPool(childGo.gameObject);
            }
        }
        else
        {
            int childCount = go.transform.childCount;
            for (int i = childCount - 1; i >= 0; i--)
            {
                var childGo = go.transform.GetChild(i).gameObject;
                _gameObjectPool.DestroyPrefabPool(childGo.name);
                Destroy(childGo);
            }
        }

        // Clears the module's reference so it no longer points at an instance that went back to
        // the pool or was destroyed.
        if (module != null)
        {
            module.PrefabInstance = null;
        }
    }

    protected virtual void PrepareRemoveVisual(GameObject go)
    {     
    }

    private void UpdatePositionOfEntity(GameEntity gameEntity)
    {
        var go = GetGameObjectByEntity(gameEntity);
        if (go != null)
        {
            UpdateTransformOfEntity(gameEntity, go);
        }
    }

    protected virtual void UpdateTransformOfEntity(GameEntity entity, GameObject gameObject)
    {
        // Position comes from the entity's cell, scale is uniform and rotation is yaw only; with
        // Scale 2 and Rotation 90 the object gets localScale (2,2,2) and a 90 degree turn about Y.
        var newPos = entity.Spatial.Cell.ToWorldPos();

        if (newPos != gameObject.transform.localPosition)
        {
            gameObject.transform.localPosition = newPos;
        }

        gameObject.transform.localScale = new Vector3(entity.Spatial.Scale, entity.Spatial.Scale, entity.Spatial.Scale);
        gameObject.transform.localRotation = Quaternion.Euler(0, entity.Spatial.Rotation, 0);

        // GameObjectOffset children adjust to the new rotation; ApplyPrefab does the same for
        // instances added later.
        foreach (var each in gameObject.GetComponentsInChildren<GameObjectOffset>())
        {
            each.AdjustOffset(entity.Spatial.Rotation);
        }
    }

    public GameObject GetGameObjectByEntity(GameEntity gameEntity)
    {
        GameObject result;
        // Unmapped entities give null, and every caller here checks for it.
        return _objectsByEntity.TryGetValue(gameEntity, out result) ? result : null;
    }

    protected virtual void RecreateVisuals(GameObject gameObject, GameEntity entity)
    {
    }

    protected void QueryResourcePackForPrefab(GameObject gameObject, string resourceName, string resourcePack)
    {
        // Without a resource pack the container isn't queued and stays without a prefab.
        if (resourcePack == null)
        {
            return;
        }

        if (!_gameObjectsWaitingForPrefab.ContainsKey(resourceName))
        {
            _gameObjectsWaitingForPrefab[resourceName] = new List<GameObject>();
        }

        _gameObjectsWaitingForPrefab[resourceName].Add(gameObject);

        // Starts loading the pack; the prefab arrives later through OnResourceMessage and
        // UpdatePrefabs.
        _resourceManager.LoadResource(resourcePack);
    }

    private void UpdatePrefabs(string resourceName, GameEntity entity)
    {
        if (_gameObjectsWaitingForPrefab.ContainsKey(resourceName))
        {
            var prefab = _prefabRepo.GetEntry(resourceName);

            foreach (GameObject each in _gameObjectsWaitingForPrefab[resourceName])
            {
                // Unity's overloaded null check is true for objects destroyed while waiting, so
                // those are skipped.
                if (each == null)
                {
                    continue;
                }

                // The entity comes from the nearest GameEntityComponent up the hierarchy, not from
                // the message's entity.
                ApplyPrefab(each, prefab, each.GetComponentInParent<GameEntityComponent>().GameEntity);
            }

            // The entry is removed after one delivery, so a later message for the same name does
            // nothing.
            _gameObjectsWaitingForPrefab.Remove(resourceName);
        }
    }

    protected void TryToApplyPrefab(GameObject gameObject, string resourceName, string resourcePack, GameEntity entity)
    {
        GameObject prefab;

        // A cached prefab is applied at once; otherwise the container waits for the resource pack
        // to load.
        if (_prefabRepo.Contains(resourceName, out prefab))
        {
            ApplyPrefab(gameObject, prefab, entity);
        }
        else
        {
            QueryResourcePackForPrefab(gameObject, resourceName, resourcePack);
        }
    }

    protected void ApplyPrefab(GameObject gameObject, GameObject prefab, GameEntity entity)
    {
        var instance = _gameObjectPool.GetPrefabInstance(prefab);
        // The instance is reset to the container's origin with identity rotation and unit scale,
        // so only the container's transform places it.
        instance.transform.parent = gameObject.transform;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;

        CustomizePrefab(instance, entity);

        var mr = entity.Renderer as MeshRenderModule;
        // Stores the instance on the MeshRenderModule; RemoveVisuals sets it back to null.
        mr.PrefabInstance = instance;

        var entityBinding = instance.GetComponent<VisualGameEntityBinding>();
        if (entityBinding != null)
        {
            // A pooled instance may still be bound to an earlier entity, so the binding is cleared
            // before the new one is set.
            entityBinding.ClearEntity();
            entityBinding.Entity = entity;
        }

        // Activated only after customisation and binding are done.
        instance.SetActive(true);

        // if we have an gameobject offset, we should set this now too.
        foreach (var each in instance.GetComponentsInChildren<GameObjectOffset>())
        {
            each.AdjustOffset(entity.Spatial.Rotation);
        }

        foreach (var each in entity.GetModules<IRenderListenerModule>())
        {
            each.OnRendererInit();
        }
    }

    protected virtual void CustomizePrefab(GameObject instance, GameEntity entity)
    {
    }
}
