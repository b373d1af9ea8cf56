/*
 * Draws ground entities as meshes, split into square chunks of chunkSize cells. Each chunk owns a
 * GameObject with one child per ground material, plus an optional ".border" child that holds the
 * transition edges. Message bus handlers keep each chunk's set of entities in step as entities are
 * added, moved, rotated, deformed or removed, and they mark the affected chunks dirty. The updater
 * calls TimedUpdate, which rebuilds dirty chunks in three passes: first the material ids per cell,
 * then the transition bitmasks per cell, then the meshes per material. A material entry is made
 * once per texture name and is finished when its texture resource has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Application;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using Assets.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Messages;

public class GroundRenderComponent : MonoBehaviour, IUpdatable
{
    public Camera mainCamera;

    public Material GroundMaterial;
    public Material PathGroundMaterial;
    public Material TransitionMaterial;

    /// <summary>
    /// Side length of a chunk in cells. GetChunkFor snaps coordinates to multiples of it, and the
    /// per-chunk arrays are indexed localX + localY * chunkSize.
    /// </summary>
    public int chunkSize = 20;

    IResourceManager _resourceManager;
    TextureRepository _textureRepo;
    IMessageBus _eventBus;
    MeshBuilder _meshBuilder;

    /// <summary>
    /// Shared by all instances and never reset, so each material entry gets a distinct id starting
    /// at 1. Id 0 stays free to mean a cell with no material.
    /// </summary>
    static int materialIdCounter = 1;
    /// <summary>
    /// Keyed by the ground texture resource name.
    /// </summary>
    Dictionary<string, GroundMaterialEntry> _materials;

    /// <summary>
    /// The outer key is a chunk's origin X and the inner key its origin Y, both multiples of
    /// chunkSize.
    /// </summary>
    Dictionary<int, Dictionary<int, GroundRenderChunk>> _chunksByYbyX;

    /// <summary>
    /// Entities that have a GroundModule but are not on the Ground layer. RefreshMaterialIds tests
    /// each of them against every dirty chunk by bounds, instead of registering them in chunk sets.
    /// </summary>
    List<GameEntity> _groundEntities = new List<GameEntity>();
    /// <summary>
    /// Scratch list, reused for the chunks rebuilt in one pass.
    /// </summary>
    List<GroundRenderChunk> _dirtyChunks = new List<GroundRenderChunk>();

    /// <summary>
    /// Set while ConditionallyRebuildGrounds runs, so a nested call returns at once.
    /// </summary>
    private bool _rebuildingGrounds = false; // hack mutex thingie

    /// <summary>
    /// While true, rebuilds are skipped. It is set in Awake and on deinitialization, and cleared by
    /// a ParkMessage.
    /// </summary>
    private bool _suspended = false;

    void Awake()
    {
        _textureRepo = ServiceLocator.Instance.GetService<TextureRepository>();
        _resourceManager = ServiceLocator.Instance.GetService<IResourceManager>();
        _eventBus = ServiceLocator.Instance.GetService<IMessageBus>();

        _eventBus.Subscribe<EntitiesAddedMessage>(OnEntityAdded);
        _eventBus.Subscribe<EntityMovedMessage>(OnEntityMoved);
        _eventBus.Subscribe<EntityRotatedMessage>(OnEntityRotated);
        _eventBus.Subscribe<EntitiesRemovedMessage>(OnEntityRemoved);
        _eventBus.Subscribe<EntityDeformedMessage>(OnEntityDeformed);
        _eventBus.Subscribe<ResourceMessage>(OnResourceMessage);
        _eventBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
        _eventBus.Subscribe<ParkMessage>(OnParkMessage);
        _eventBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeMessage);

        this.SetUpdater(ServiceLocator.Instance.GetService<IUpdater>());
        _meshBuilder = new MeshBuilder();
        _materials = new Dictionary<string, GroundMaterialEntry>();
        _chunksByYbyX = new Dictionary<int, Dictionary<int, GroundRenderChunk>>();

        _suspended = true;
    }

    private void OnParkMessage(ParkMessage message)
    {
        _suspended = false;
    }

    private void OnDeInitializeMessage(DeInitializeApplicationMessage message)
    {
        _suspended = true;

        // destroy everything explicitely because when the gameObject gets destroyed
        // the ground entity is sover and we methods aren't called anymore
        _groundEntities.Clear();

        // Keys are copied to arrays because entries are removed during the loop. Meshes built at
        // runtime are not freed with their GameObject, so each one is detached from its filter and
        // destroyed before the objects are.
        foreach (int x in _chunksByYbyX.Keys.ToArray())
        {
            foreach (int y in _chunksByYbyX[x].Keys.ToArray())
            {
                var matGos = GetMaterialGo(_chunksByYbyX[x][y].gameObject.transform, null, false);
                foreach (var meshFilter in matGos.Select(each => each.GetComponent<MeshFilter>()))
                {
                    var mesh = meshFilter.sharedMesh;
                    meshFilter.sharedMesh = null;
                    if (mesh != null)
                    {
                        UnityEngine.Object.Destroy(mesh);
                    }
                }
                foreach(var obj in matGos)
                {
                    UnityEngine.Object.Destroy(obj);
                }
                UnityEngine.Object.Destroy(_chunksByYbyX[x][y].gameObject);
                _chunksByYbyX[x].Remove(y);
            }
            _chunksByYbyX.Remove(x);
        }

        // Destroy takes effect at the end of the frame, so the old chunk objects are detached now.
        // This leaves this transform's hierarchy to the chunks created afterwards.
        this.gameObject.transform.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    void OnParkSwitched(ParkSwitchedMessage obj)
    {
        // Loops over a copy because RemoveEntity removes from _groundEntities. RemoveEntity also
        // dirties the entity's cells, which creates chunks that the loop below then destroys.
        foreach (GameEntity each in _groundEntities.ToArray())
        {
            RemoveEntity(each);
        }
        // destroy everything explicitely because when the gameObject gets destroyed
        // the ground entity is sover and we methods aren't called anymore
        foreach (int x in _chunksByYbyX.Keys.ToArray())
        {
            foreach (int y in _chunksByYbyX[x].Keys.ToArray())
            {
                var matGos = GetMaterialGo(_chunksByYbyX[x][y].gameObject.transform, null, false);
                foreach (var meshFilter in matGos.Select(each => each.GetComponent<MeshFilter>()))
                {
                    var mesh = meshFilter.sharedMesh;
                    meshFilter.sharedMesh = null;
                    if (mesh != null)
                    {
                        UnityEngine.Object.Destroy(mesh);
                    }
                }
                foreach (var obj2 in matGos)
                {
                    UnityEngine.Object.Destroy(obj2);
                }
                UnityEngine.Object.Destroy(_chunksByYbyX[x][y].gameObject);
                _chunksByYbyX[x].Remove(y);
            }
            _chunksByYbyX.Remove(x);
        }

        this.gameObject.transform.DetachChildren();
        ConditionallyRebuildGrounds();

        // Adding every entity of the new park registers its ground cells and materials and dirties
        // their chunks, so the rebuild below builds the new ground.
        foreach (GameEntity each in obj.New.EntityManager.GetEntities())
        {
            AddGameEntity(each, true);
        }
        Resources.UnloadUnusedAssets();
        ConditionallyRebuildGrounds();
    }

    GroundRenderChunk GetChunkFor(int x, int y, bool create = true)
    {
        // Floors to the chunk origin, also for negative values. With chunkSize 20, x = 45 gives 45
        // - 5 = 40; x = -3 gives (-3 + 20) % 20 = 17, so -3 - 17 = -20.
        x -= (x % chunkSize + chunkSize) % chunkSize;
        y -= (y % chunkSize + chunkSize) % chunkSize;

        Dictionary<int, GroundRenderChunk> yDict;
        GroundRenderChunk chunk = null;
        if (_chunksByYbyX.TryGetValue(x, out yDict))
        {
            yDict.TryGetValue(y, out chunk);
        }
        // With create false a missing chunk returns null. Otherwise a new empty chunk is made and
        // registered.
        if (chunk == null)
        {
            if (!create)
            {
                return null;
            }
            chunk = CreateGroundRenderChunk(new Rectangle2D(x, y, chunkSize, chunkSize));
        }
        return chunk;
    }

    GroundRenderChunk CreateGroundRenderChunk(Rectangle2D rect)
    {
        int x = rect.X;
        int y = rect.Y;

        // Named after its origin and placed at (X, 0, Y), so cell Y maps to local Z.
        var go = new GameObject($"{x}_{y}");
        go.transform.parent = base.transform;
        go.transform.localPosition = new Vector3(rect.X, 0, rect.Y);
        go.isStatic = true;

        if (!_chunksByYbyX.ContainsKey(x))
        {
            _chunksByYbyX.Add(x, new Dictionary<int, GroundRenderChunk>());
        }
        var chunk = new GroundRenderChunk(chunkSize, chunkSize, rect)
        {
            gameObject = go,
            entities = new HashSet<GameEntity>(),
        };
        _chunksByYbyX[x][y] = chunk;
        return chunk;
    }

    /// <summary>
    /// Lazy iterator. With a null name it yields every child, otherwise only children with that
    /// exact name. With generate set and no match, it creates a child with a MeshFilter and
    /// MeshRenderer, so callers take First() to get or create it.
    /// </summary>
    IEnumerable<GameObject> GetMaterialGo(Transform parent, string materialName, bool generate)
    {
        bool returned = false;
        foreach (Transform child in parent)
        {
            if (materialName == null || child.gameObject.name == materialName)
            {
                yield return child.gameObject;
                returned = true;
            }
        }
        if (generate && !returned)
        {
            var go = new GameObject(materialName);
            go.isStatic = true;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            yield return go;
        }
    }

    void OnEntityAdded(EntitiesAddedMessage message)
    {
        foreach (GameEntity each in message.Entities)
        {
            AddGameEntity(each, true);
        }
    }

    void OnEntityMoved(EntityMovedMessage message)
    {
        // Handles ground-layer entities and those tracked in _groundEntities. Both the old and the
        // new cells are dirtied, so the vacated area and the newly covered area are both rebuilt.
        if (_groundEntities.Contains(message.Entity) || message.Entity.Renderer.Layer == "Ground")
        {
            foreach (var cell in message.OldOccupiedCells)
            {
                GetChunkFor(cell.X, cell.Y, true).entities.Remove(message.Entity);
            }
            foreach (var cell in message.Entity.Spatial.OccupiedCells)
            {
                GetChunkFor(cell.X, cell.Y, true).entities.Add(message.Entity);
            }
            SetDirty(message.OldOccupiedCells.Concat(message.Entity.Spatial.OccupiedCells));
        }
    }

    void OnEntityRotated(EntityRotatedMessage message)
    {
        // Same update as OnEntityMoved, since a rotation changes the occupied cells.
        if (_groundEntities.Contains(message.Entity) || message.Entity.Renderer.Layer == "Ground")
        {
            foreach (var cell in message.OldOccupiedCells)
            {
                GetChunkFor(cell.X, cell.Y, true).entities.Remove(message.Entity);
            }
            foreach (var cell in message.Entity.Spatial.OccupiedCells)
            {
                GetChunkFor(cell.X, cell.Y, true).entities.Add(message.Entity);
            }
            SetDirty(message.OldOccupiedCells.Concat(message.Entity.Spatial.OccupiedCells));
        }
    }

    /// <summary>
    /// Marks the chunk of each cell plus the chunks of its four diagonal neighbours, creating them
    /// if needed, so transitions on chunk edges are refreshed. The diagonals reach every chunk an
    /// orthogonal neighbour could. With chunkSize 20, cell (19,19) also dirties chunk (20,20) via
    /// (20,20), chunk (0,20) via (18,20) and chunk (20,0) via (20,18).
    /// </summary>
    void SetDirty(IEnumerable<Cell> cells)
    {
        foreach (var cell in cells)
        {
            GetChunkFor(cell).Dirty = true;
            GetChunkFor(cell.X - 1, cell.Y + 1, true).Dirty = true;
            GetChunkFor(cell.X + 1, cell.Y + 1, true).Dirty = true;

            GetChunkFor(cell.X + 1, cell.Y - 1, true).Dirty = true;
            GetChunkFor(cell.X - 1, cell.Y - 1, true).Dirty = true;
        }
    }

    GroundRenderChunk GetChunkFor(Cell cell)
    {
        return GetChunkFor(cell.X, cell.Y);
    }

    void OnEntityDeformed(EntityDeformedMessage obj)
    {
        if (_groundEntities.Contains(obj.Entity) || obj.Entity.Renderer.Layer == "Ground")
        {
            foreach (var cell in obj.OldOccupiedCells)
            {
                GetChunkFor(cell.X, cell.Y, true).entities.Remove(obj.Entity);
            }
            // Unlike moves and rotations, a deformed entity is re-registered in chunk sets only
            // when it is on the Ground layer.
            if (obj.Entity.Renderer.Layer == "Ground")
            {
                foreach (var cell in obj.Entity.Spatial.OccupiedCells)
                {
                    GetChunkFor(cell.X, cell.Y, true).entities.Add(obj.Entity);
                }
            }
            SetDirty(obj.OldOccupiedCells.Concat(obj.Entity.Spatial.OccupiedCells));
        }
    }

    void OnEntityRemoved(EntitiesRemovedMessage message)
    {
        foreach (var each in message.Entities)
        {
            RemoveEntity(each);
        }
    }

    void RemoveEntity(GameEntity gameEntity)
    {
        // Null entities and entities without a renderer are ignored.
        if (this._groundEntities == null || gameEntity == null || gameEntity.Renderer == null)
        {
            return;
        }
        // Only tracked or ground-layer entities dirty their cells. Chunk membership below is
        // cleared for any entity with a spatial module, and chunks are created where none exist.
        if (this._groundEntities.Contains(gameEntity) || gameEntity.Renderer.Layer == "Ground")
        {
            if (gameEntity.Spatial != null)
            {
                SetDirty(gameEntity.Spatial.OccupiedCells);
            }
            _groundEntities.Remove(gameEntity);
        }

        if (gameEntity.Spatial != null)
        {
            foreach (var cell in gameEntity.Spatial.OccupiedCells)
            {
                GetChunkFor(cell.X, cell.Y, true).entities.Remove(gameEntity);
            }
        }
    }

    void OnResourceMessage(ResourceMessage message)
    {
        // A loaded sprite may be a ground texture, a transition texture or both, so both names are
        // checked for each entry.
        foreach (var gme in _materials.Values)
        {
            if (gme.materialName == message.SpriteName)
            {
                UpdateGroundMaterial(gme);
            }
            if (gme.transitionMaterialName == message.SpriteName)
            {
                UpdateTransitionMaterial(gme);
            }
        }
    }

    void UpdateGroundMaterial(GroundMaterialEntry groundMat)
    {
        if (groundMat.material != null)
        {
            Destroy(groundMat.material);
        }
        // Names containing "path" use the path template. Each entry owns its own instance so its
        // texture can be set separately, and the previous instance is destroyed first. The first
        // texture of the repository entry is used.
        groundMat.material = !groundMat.materialName.Contains("path") ? Instantiate(GroundMaterial) : Instantiate(PathGroundMaterial);
        groundMat.material.mainTexture = _textureRepo.GetEntry(groundMat.materialName).Textures[0];
        SetAllGroundsDirty();
    }

    void UpdateTransitionMaterial(GroundMaterialEntry groundMat)
    {
        // Without a transition template no border material exists, and the rebuild skips border
        // meshes.
        if (TransitionMaterial == null)
        {
            return;
        }
        if (groundMat.transitionMaterial != null)
        {
            Destroy(groundMat.transitionMaterial);
        }
        groundMat.transitionMaterial = Instantiate(TransitionMaterial);
        groundMat.transitionMaterial.mainTexture = _textureRepo.GetEntry(groundMat.transitionMaterialName).Textures[0];
        SetAllGroundsDirty();
    }

    void SetAllGroundsDirty()
    {
        Dictionary<int, Dictionary<int, GroundRenderChunk>>.ValueCollection chunks_chunk = _chunksByYbyX.Values;
        foreach (var chunks in chunks_chunk.SelectMany(each => each.Values))
        {
            chunks.Dirty = true;
        }
    }

    public void SetUpdater(IUpdater updater)
    {
        // Registering with the updater is what drives TimedUpdate.
        updater.AddUpdatable(this);
    }

    public bool TimedUpdate(float dtime)
    {
        ConditionallyRebuildGrounds();
        return true;
    }

    public bool OnFixedUpdate(float dtime)
    {
        return true;
    }

    void ConditionallyRebuildGrounds()
    {
        // Returns at once during a rebuild or while suspended. The chunks stay dirty until a later
        // call.
        if (_rebuildingGrounds || _suspended) {
            return;
        }
        _rebuildingGrounds = true;

        try
        {
            _dirtyChunks.Clear();
            foreach (var chunk_chunks in _chunksByYbyX)
            {
                foreach (var chunk in chunk_chunks.Value)
                {
                    if (chunk.Value.Dirty)
                    {
                        _dirtyChunks.Add(chunk.Value);
                    }
                }
            }

            // Material ids of all dirty chunks are refreshed before any transitions, because
            // CalcTransition reads the transition groups of neighbouring chunks, which must
            // already be current.
            foreach (var each in _dirtyChunks)
            {
                RefreshMaterialIds(each);
            }

            foreach (var each in _dirtyChunks)
            {
                RefreshTransitions(each);
            }

            foreach (GroundRenderChunk chunk in _dirtyChunks)
            {
                GameObject chunkGo = chunk.gameObject;
                foreach (var matName in _materials.Keys)
                {
                    var material = _materials[matName];

                    if (material.material != null)
                    {
                        if (chunk.HasMaterial(material.internalId))
                        {
                            var matGo = GetMaterialGo(chunkGo.transform, matName, true).First();
                            // The fill mesh sits 0.01 below the border mesh at 0, so transition
                            // edges draw over it.
                            matGo.transform.localPosition = new Vector3(0f, -0.01f, 0);

                            MeshRenderer renderer = matGo.GetComponent<MeshRenderer>();
                            // Only a renderer without a material gets one. Unity's null check is
                            // also true for a destroyed material.
                            if (renderer.sharedMaterial == null)
                            {
                                renderer.sharedMaterial = material.material;
                            }
                            // Passes this material's cell count from RefreshMaterialIds to the
                            // mesh builder.
                            SetMeshSavely(matGo, _meshBuilder.CreateGroundMesh(chunk.chunkRect.X, chunk.chunkRect.Y, chunk.chunkRect.Width, chunk.chunkRect.Height, chunk, material.internalId, chunk.materialCount[material.internalId]));

                            int transitionCount = chunk.GetTransitionIdCount(material.internalId);
                            if (material.transitionMaterial != null)
                            {
                                var borderGo = GetMaterialGo(chunkGo.transform, matName + ".border", true).First();
                                borderGo.transform.localPosition = new Vector3(0f, 0f, 0);

                                renderer = borderGo.GetComponent<MeshRenderer>();
                                if (renderer.sharedMaterial == null)
                                {
                                    renderer.sharedMaterial = material.transitionMaterial;
                                }

                                SetMeshSavely(borderGo, _meshBuilder.CreateGroundBorderMesh(chunk.chunkRect.X, chunk.chunkRect.Y, chunk.chunkRect.Width, chunk.chunkRect.Height, chunk, material.internalId, transitionCount));
                            }
                        }
                        else
                        {
                            // The chunk has no cells of this material, so any existing fill and
                            // border children are removed along with their meshes.
                            var matGo = GetMaterialGo(chunkGo.transform, matName, false).FirstOrDefault();
                            if (matGo != null)
                            {
                                SetMeshSavely(matGo, null);
                                Destroy(matGo);
                            }

                            var borderGo = GetMaterialGo(chunkGo.transform, matName + ".border", false).FirstOrDefault();
                            if (borderGo != null)
                            {
                                SetMeshSavely(borderGo, null);
                                Destroy(borderGo);
                            }
                        }
                    }
                    chunk.Dirty = false;
                }
            }
        }
        catch (Exception e)
        {
            // Outside the editor, exceptions other than NullReferenceException are swallowed.
            // Chunks not yet processed stay dirty and are retried on the next update.
            if (Application.isEditor || e is NullReferenceException)
                throw e;
        }
        finally
        {
            // Always released so a later update can rebuild again.
            _rebuildingGrounds = false;
        }
    }

    /// <summary>
    /// Destroys the mesh currently on the filter before assigning, so each rebuild frees the
    /// previous mesh. Passing null just clears it.
    /// </summary>
    void SetMeshSavely(GameObject materialGo, Mesh newMesh)
    {
        var filter = materialGo.GetComponent<MeshFilter>();
        if (filter.sharedMesh != null)
        {
            Mesh sharedMesh = filter.sharedMesh;
            filter.sharedMesh = null;
            if (sharedMesh != null)
            {
                Destroy(sharedMesh);
            }
        }
        filter.sharedMesh = newMesh;
    }

    void RefreshTransitions(GroundRenderChunk chunk)
    {
        // Material ids start at 1, so 0 marks a cell that no entity covers. Such cells get
        // transition 0.
        int unassignedMaterialId = 0;
        for (int x = 0; x < chunkSize; ++x)
        {
            for (int y = 0; y < chunkSize; ++y)
            {
                int globalX = chunk.chunkRect.X + x;
                int globalY = chunk.chunkRect.Y + y;

                if (chunk.GetMaterialIdAt(globalX, globalY) != unassignedMaterialId)
                {
                    int transition = CalcTransition(globalX, globalY, chunk.GetTransitionGroupIdAt(globalX, globalY));
                    chunk.SetTransitionIdAt(globalX, globalY, transition);
                }
                else
                {
                    chunk.SetTransitionIdAt(globalX, globalY, 0);
                }
            }
        }
    }

    /// <summary>
    /// Missing chunks are not created here; the caller's default is returned instead.
    /// </summary>
    int GetTransitionGroupAt(int globalX, int globalY, int defaultValue)
    {
        GroundRenderChunk chunk = GetChunkFor(globalX, globalY, false);
        if (chunk != null)
        {
            return chunk.GetTransitionGroupIdAt(globalX, globalY);
        }
        return defaultValue;
    }

    /// <summary>
    /// Compares the four side neighbours with this cell's group. Cells in missing chunks count as
    /// the same group and add no edge. For example, a different group on the left and on top gives
    /// 1 + 8 = 9. The diagonals are checked only when no side differs, so if only the bottom-left
    /// neighbour differs the result is 16.
    /// </summary>
    int CalcTransition(int x, int y, int transitionGroupId)
    {
        // bitmask:
        // bit 0 = transition on left side
        // bit 1 = transition on bottom side
        // bit 2 = transition on right side
        // bit 3 = transition on top side
        int result = 0;
        if (GetTransitionGroupAt(x - 1, y, transitionGroupId) != transitionGroupId)
        {
            result += 1;
        }
        if (GetTransitionGroupAt(x, y - 1, transitionGroupId) != transitionGroupId)
        {
            result += 2;
        }
        if (GetTransitionGroupAt(x + 1, y, transitionGroupId) != transitionGroupId)
        {
            result += 4;
        }
        if (GetTransitionGroupAt(x, y + 1, transitionGroupId) != transitionGroupId)
        {
            result += 8;
        }
        if (result == 0)
        {
            // bitmask:
            // bit 4 = transition on bottom left side
            // bit 5 = transition on bottom right side
            // bit 6 = transition on top right side
            // bit 7 = transition on top left side

            if (GetTransitionGroupAt(x - 1, y - 1, transitionGroupId) != transitionGroupId)
            {
                result += 16;
            }
            if (GetTransitionGroupAt(x + 1, y - 1, transitionGroupId) != transitionGroupId)
            {
                result += 32;
            }
            if (GetTransitionGroupAt(x + 1, y + 1, transitionGroupId) != transitionGroupId)
            {
                result += 64;
            }
            if (GetTransitionGroupAt(x - 1, y + 1, transitionGroupId) != transitionGroupId)
            {
                result += 128;
            }
        }
        return result;
    }

    /// <summary>
    /// Rebuilds the chunk's per-cell material and transition group ids, and its per-material cell
    /// counts, from scratch. Ground-layer entities registered in the chunk are written first. Then
    /// every entity in _groundEntities whose bounds intersect the chunk is written, so where both
    /// cover a cell the latter wins. Only cells inside the chunk rectangle are written. The first
    /// loop expects each material entry to exist already.
    /// </summary>
    void RefreshMaterialIds(GroundRenderChunk chunk)
    {
        chunk.ResetMaterialIds();
        foreach (var ge in chunk.entities)
        {
            string materialName = ge.GetModule<GroundModule>().MaterialName;
            int matId = _materials[materialName].internalId;
            int transitionGroupId = _materials[materialName].transitionGroupId;
            foreach (var cell in ge.Spatial.OccupiedCells)
            {
                if (chunk.chunkRect.Contains(cell))
                {
                    SetMaterialId(chunk, matId, transitionGroupId, cell);
                }
            }
        }
        for (int i = 0, count = _groundEntities.Count; i < count; i++)
        {
            GameEntity ge = _groundEntities[i];
            if (ge.Spatial == null)
            {
                continue;
            }
            if (chunk.chunkRect.Intersects(ge.Spatial.OccupiedCells.Bounds))
            {
                GroundModule groundMod = ge.GetModules<GroundModule>().First();
                string materialName = groundMod.MaterialName;
                string transitionMatName = groundMod.TransitionMaterialName;
                EnsureGroundMaterialEntry(materialName, transitionMatName);
                int materialId = _materials[materialName].internalId;
                int transitionGroupId = _materials[materialName].transitionGroupId;

                foreach (var cell in ge.Spatial.OccupiedCells)
                {
                    if (chunk.chunkRect.Contains(cell))
                    {
                        SetMaterialId(chunk, materialId, transitionGroupId, cell);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes into flat arrays at localX + localY * chunkSize. For chunk origin (20, 40) and
    /// chunkSize 20, cell (23, 41) lands at 3 + 1 * 20 = 23. The count for matId grows by one per
    /// written cell.
    /// </summary>
    void SetMaterialId(GroundRenderChunk chunk, int matId, int transitionGroupId, Cell cell)
    {
        int localX = cell.X - chunk.chunkRect.X;
        int localY = cell.Y - chunk.chunkRect.Y;
        chunk.materialIds[localX + localY * chunkSize] = matId;
        chunk.transitionGroupIds[localX + localY * chunkSize] = transitionGroupId;
        int count;
        if (chunk.materialCount.TryGetValue(matId, out count))
        {
            chunk.materialCount[matId] = count + 1;
        }
        else
        {
            chunk.materialCount[matId] = 1;
        }
    }

    /// <summary>
    /// Ground-layer entities are stored in the chunk sets of their cells, and other entities with a
    /// GroundModule go to _groundEntities. Anything else is ignored. Both kinds ensure a material
    /// entry and dirty their cells.
    /// </summary>
    void AddGameEntity(GameEntity ge, bool tryLoad = true)
    {
        if (ge.Renderer.Layer == "Ground")
        {
            GroundModule mod = ge.GetModule<GroundModule>();
            foreach (var cell in ge.Spatial.OccupiedCells)
            {
                GetChunkFor(cell.X, cell.Y, true).entities.Add(ge);
            }
            EnsureGroundMaterialEntry(mod.MaterialName, mod.TransitionMaterialName);
        }
        else if (ge.GetModule<GroundModule>() != null)
        {
            _groundEntities.Add(ge);
            GroundModule mod = ge.GetModule<GroundModule>();
            EnsureGroundMaterialEntry(mod.MaterialName, mod.TransitionMaterialName);
        }
        else
        {
            return;
        }

        SetDirty(ge.Spatial.OccupiedCells);
    }

    void EnsureGroundMaterialEntry(string textureResourceName, string transitionResourceName)
    {
        // Created only on the first use of a texture name, so a later entity with the same texture
        // keeps the transition name of the first.
        if (!_materials.ContainsKey(textureResourceName))
        {
            _materials[textureResourceName] = new GroundMaterialEntry(
                textureResourceName,
                transitionResourceName,
                materialIdCounter++,
                GetTransitionGroupId(textureResourceName));

            // A texture not yet in the repository is requested, and OnResourceMessage builds the
            // material when it arrives.
            if (_textureRepo.Contains(textureResourceName))
            {
                UpdateGroundMaterial(_materials[textureResourceName]);
            }
            else
            {
                _resourceManager.LoadResource(textureResourceName);
            }

            if (_textureRepo.Contains(transitionResourceName))
            {
                UpdateTransitionMaterial(_materials[textureResourceName]);
            }
            else
            {
                _resourceManager.LoadResource(transitionResourceName);
            }
        }
    }

    /// <summary>
    /// Cells whose groups differ get transition edges between them. "grounds.base" alone is group
    /// 0, other names containing "grounds." are 1, names containing "enclosures." are 2, and all
    /// else is 3. Different materials in one group therefore meet without an edge.
    /// </summary>
    int GetTransitionGroupId(string textureName)
    {
        if (textureName == "grounds.base")
        {
            return 0;
        }
        else if (textureName.Contains("grounds."))
        {
            return 1;
        }
        else if (textureName.Contains("enclosures."))
        {
            return 2;
        }
        else
        {
            return 3;
        }
    }

    /// <summary>
    /// Per-texture state: a fixed id and group, plus the material instances that
    /// UpdateGroundMaterial and UpdateTransitionMaterial replace.
    /// </summary>
    private class GroundMaterialEntry
    {
        public Material material;
        public Material transitionMaterial;

        public readonly int internalId;
        public readonly int transitionGroupId;

        public readonly string transitionMaterialName;
        public readonly string materialName;

        public GroundMaterialEntry(string materialName, string transitionMaterialName, int internalId, int transitionGroupId)
        {
            this.materialName = materialName;
            this.transitionMaterialName = transitionMaterialName;
            this.internalId = internalId;
            this.transitionGroupId = transitionGroupId;
        }
    }
}
