/*
 * Holds per-tile ground data for one rectangular chunk of the world: material and transition-group
 * ids in flat row-major arrays, transition ids in a jagged array, and a per-material count table.
 * Callers address tiles by global coordinates, which each accessor shifts by the chunk rectangle's
 * origin. ResetMaterialIds must run before HasMaterial, since only it creates the count table.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

public class GroundRenderChunk
{
    /// <summary>
    /// Row stride of the flat arrays, taken from sizeX.
    /// </summary>
    private readonly int _width;
    public Rectangle2D chunkRect;
    public GameObject gameObject;
    public HashSet<GameEntity> entities;

    /// <summary>
    /// Flat arrays indexed as localX + localY * _width; in a 16-wide chunk, local (3,2) is index
    /// 35.
    /// </summary>
    public int[] materialIds, transitionGroupIds;
    /// <summary>
    /// Indexed [localX][localY], unlike the flat arrays; ResetMaterialIds leaves it untouched.
    /// </summary>
    int[][] transitionIds;

    public Dictionary<int, int> materialCount;
    private readonly int _x;
    private readonly int _y;
    private bool _dirty;

    public GroundRenderChunk(int sizeX, int sizeY, Rectangle2D rect)
    {
        _width                  = sizeX;
        chunkRect               = rect;
        _x                      = rect.X;
        _y                      = rect.Y;
        materialIds             = new int[sizeX * sizeY];
        transitionGroupIds      = new int[sizeX * sizeY];
        transitionIds           = new int[sizeX][];

        for(var x = 0; x < sizeX; x++)
            transitionIds[x] = new int[sizeY];
    }

    public bool Dirty
    {
        get { return _dirty; }
        set { _dirty = value; }
    }

    public void ResetMaterialIds()
    {   
        var materialIdMax = materialIds.Length;

        for(var i = 0; i < materialIdMax; ++i) {
            materialIds[i] = 0;
            transitionGroupIds[i] = 0;
        }

        if (materialCount == null) {
            materialCount = new Dictionary<int, int>();
        } else {
            materialCount.Clear();
        }
    }

    public bool HasMaterial(int matId)
    {
        // Absent ids and ids whose count is zero both report false.
        return materialCount.ContainsKey(matId) && materialCount[matId] > 0;
    }

    public void SetTransitionIdAt(int globalX, int globalY, int newValue)
    {
        // Global (35,18) in a chunk at (32,16) gives local (3,2); points outside the chunk throw
        // IndexOutOfRangeException.
        int localX = globalX - _x;
        int localY = globalY - _y;
        transitionIds[localX][localY] = newValue;
    }

    public int GetTransitionIdAt(int globalX, int globalY)
    {
        int localX = globalX - _x;
        int localY = globalY - _y;
        return transitionIds[localX][localY];
    }

    internal int GetMaterialIdAt(int globalX, int globalY)
    {
        int localX = globalX - _x;
        int localY = globalY - _y;

        return materialIds[localX + (localY * _width)];
    }

    internal int GetTransitionGroupIdAt(int globalX, int globalY)
    {
        int localX = globalX - _x;
        int localY = globalY - _y;

        return transitionGroupIds[localX + (localY * _width)];
    }

    internal int GetTransitionIdCount(int materialId)
    {
        var count = 0;
        // Loops over the rectangle's size rather than the constructor sizes, so the two must
        // agree.
        var width = chunkRect.Width;
        var height = chunkRect.Height;

        for(var x = 0; x < width; x++)
        {
            for(var y = 0; y < height; y++)
            {
                if (transitionIds[x][y] > 0 && materialIds[x + y * _width] == materialId)
                    count++;
            }
        }

        return count;

    }
}
