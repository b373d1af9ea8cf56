/*
 * Builds Unity meshes for ground rendering: a seven-vertex box showing three faces, ground quads
 * for one material trimmed at transitions, and border quads textured from a 3x3 transition atlas.
 * CreateGroundMesh and CreateGroundBorderMesh walk a width-by-height window of a GroundRenderChunk
 * whose first cell is (x, y). They emit one quad per matching cell in local coordinates i, j.
 * Arrays are sized from cellCount, so it must be at least the number of quads produced; unused
 * slots stay zero and form degenerate triangles. The border pass reseeds UnityEngine.Random for
 * each cell, so a cell's texture variant repeats between rebuilds.
 */
using System;
using UnityEngine;

class MeshBuilder
{
    /// <summary>
    /// Grid of the transition atlas, three columns by three rows, so each atlas cell spans one
    /// third of u and of v.
    /// </summary>
    private const int TRANSITION_COLUMN_COUNT = 3;
    private const int TRANSITION_ROW_COUNT = 3;

    public MeshBuilder()
    {
    }

    /// <summary>
    /// Vertices 0-2 are bottom corners and 3-6 top corners. The triangles cover the +x side, the -z
    /// side and the top. UVs come from projecting the centred box, then the whole box is lifted so
    /// it stands on y = 0.
    /// </summary>
    Mesh CreateRenderBox(Vector3 size, Rect uvRect, Vector2 uvOffset, bool generateNormals, Vector2 normalizedUVSize)
    {
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[7];

        float halfX = size.x * 0.5f;
        float downY = size.y * -0.5f;
        float halfZ = size.z * 0.5f;

        float negX = size.x * -0.5f;
        float upY = size.y * 0.5f;
        float negZ = size.z * -0.5f;

        vertices[0] = new Vector3(halfX, downY, halfZ);
        vertices[1] = new Vector3(halfX, downY, negZ);
        vertices[2] = new Vector3(negX, downY, negZ);
        vertices[3] = new Vector3(halfX, upY, halfZ);
        vertices[4] = new Vector3(halfX, upY, negZ);
        vertices[5] = new Vector3(negX, upY, negZ);
        vertices[6] = new Vector3(negX, upY, halfZ);

        int[] triangles = new int[] { 0, 1, 4, 4, 3, 0, 4, 1, 2, 2, 5, 4, 3, 4, 5, 5, 6, 3 };
        Vector2[] uvs = new Vector2[7];

        float mapSize = (float)Math.Sqrt(2);
        // The transpose of a pure rotation is its inverse. Each vertex is turned by it and scaled
        // by sqrt(2), and its resulting x and y become the raw UV.
        Matrix4x4 rotation = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(new Vector3(26.56505f, 315, 0)), Vector3.one);
        Matrix4x4 trans = rotation.transpose * Matrix4x4.Scale(new Vector3(mapSize, mapSize, mapSize));
        float uvX = uvRect.xMin;
        float uvY = uvRect.yMin;
        float uvWidth = uvRect.width;
        float uvHeight = uvRect.height;
        float widthNormalize = 1 / normalizedUVSize.x;
        float heightNormalize = 1 / normalizedUVSize.y;

        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 vert = trans.MultiplyPoint3x4(vertices[i]);

            uvs[i] = new Vector2(vert.x, vert.y);
            Vector2 uv = uvs[i];
            // Raw UVs are divided by normalizedUVSize, centred with +0.5, then mapped into uvRect
            // and shifted by uvOffset. Example: with normalizedUVSize (1, 1), a raw (0, 0) lands
            // at uvRect.xMin + uvOffset.x + 0.5 * width, the middle of the rect.
            uvs[i] = new Vector2(uvX + uvOffset.x + (uv.x * widthNormalize + 0.5f) * uvWidth, uvY + uvOffset.y + (uv.y * heightNormalize + 0.5f) * uvHeight);
        }

        // Runs after the UVs are computed, so the projection stays centred on the box middle.
        // Example: size.y = 2 gives downY = -1 and del = 1, so the bottom moves to y = 0 and the
        // top to y = 2.
        float del = -1 * vertices[0].y;
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 vertex = vertices[i];
            vertex.y += del;
            vertices[i] = vertex;
        }

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uvs;
        
        // Normals are set only on request; otherwise none are assigned here.
        if (generateNormals == true)
        {
            Vector3[] normals = new Vector3[7];
            normals[0] = new Vector3(1, 0, 1).normalized;
            normals[1] = new Vector3(1, 0, -1).normalized;
            normals[2] = new Vector3(-1, 0, 1).normalized;
            normals[3] = new Vector3(1, 1, 1).normalized;
            normals[4] = new Vector3(1, 1, -1).normalized;
            normals[5] = new Vector3(-1, 1, 1).normalized;
            normals[6] = new Vector3(-1, 1, -1).normalized;

            mesh.normals = normals;
        }

        return mesh;
    }

    /// <summary>
    /// Emits a unit quad for each cell in the window whose material equals currentMaterialId, inset
    /// on sides flagged in the cell's transition id. Quad positions are local to the window, and
    /// UVs come from the cell's world position on an 8x8 tiled texture.
    /// </summary>
    public Mesh CreateGroundMesh(int x, int y, int width, int height, GroundRenderChunk chunk, int currentMaterialId, int cellCount)
    {
        var materialIds = chunk.materialIds;

        Mesh mesh = new Mesh() { name = "GroundMesh" };
        int dx = 1;
        int dy = 1;


        float borderRatio = 0.2f;

        Vector3[] vertices = new Vector3[cellCount * 4];
        int[] triangles = new int[cellCount * 6];
        Vector2[] uv = new Vector2[cellCount * 4];

        float tw = 1f / 8f; //так как 8 квадратиков на UV карте
        float th = tw;

        int quadIndex = 0;
        for (int i = 0; i < width; i += dx)
        {
            for (int j = 0; j < height; j += dy)
            {

                // materialIds is read with local coordinates and width as the row stride, while
                // transition lookups below use world coordinates x + i, y + j.
                if (materialIds[i + j * width] != currentMaterialId)
                    continue;

                var tileId = chunk.GetTransitionIdAt(x + i, y + j);

                var rect = new Rect(i, j, dx, dy);
                // Bits 1, 2, 4 and 8 each pull one side in by borderRatio. Example: tileId 0x5
                // narrows the cell at i = 3 to x from 3.2 to 3.8.
                if ((tileId & 0x1) == 0x1)
                    rect.xMin += borderRatio; // left
                if ((tileId & 0x2) == 0x2)
                    rect.yMin += borderRatio; // top
                if ((tileId & 0x4) == 0x4)
                    rect.xMax -= borderRatio; // right
                if ((tileId & 0x8) == 0x8)
                    rect.yMax -= borderRatio; // bottom


                vertices[quadIndex * 4] = new Vector3(rect.xMin, 0, rect.yMin);
                vertices[quadIndex * 4 + 1] = new Vector3(rect.xMax, 0, rect.yMin);
                vertices[quadIndex * 4 + 2] = new Vector3(rect.xMin, 0, rect.yMax);
                vertices[quadIndex * 4 + 3] = new Vector3(rect.xMax, 0, rect.yMax);

                // Vertices are ordered (min,min), (max,min), (min,max), (max,max) in x-z. The
                // windings 2-1-0 and 2-3-1 are clockwise seen from above, so the quad faces up in
                // Unity.
                triangles[quadIndex * 6] = quadIndex * 4 + 2;
                triangles[quadIndex * 6 + 1] = quadIndex * 4 + 1;
                triangles[quadIndex * 6 + 2] = quadIndex * 4;

                triangles[quadIndex * 6 + 3] = quadIndex * 4 + 2;
                triangles[quadIndex * 6 + 4] = quadIndex * 4 + 3;
                triangles[quadIndex * 6 + 5] = quadIndex * 4 + 1;

                int texX = i + x;
                int texY = j + y;

                // UVs span the full cell even when the quad was inset, so the cell's texture is
                // squeezed into the smaller quad. For texX = 9, u runs from 1.125 to 1.25, beyond
                // the 0..1 range.
                uv[quadIndex * 4] = new Vector2(texX * tw, texY * th);
                uv[quadIndex * 4 + 1] = new Vector2((texX + 1) * tw, texY * th);
                uv[quadIndex * 4 + 2] = new Vector2(texX * tw, (texY + 1) * th);
                uv[quadIndex * 4 + 3] = new Vector2((texX + 1) * tw, (texY + 1) * th);

                quadIndex++;
            }
        }


        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.RecalculateNormals();

        return mesh;
    }

    public Mesh CreateGroundBorderMesh(int x, int y, int width, int height, GroundRenderChunk chunk, int currentMaterialId, int cellCount)
    {
        Mesh mesh = new Mesh() { name = "GroundBorderMesh count " + cellCount };

        int dx = 1;
        int dy = 1;

        Vector3[] vertices = new Vector3[cellCount * 4];
        int[] triangles = new int[cellCount * 6];
        Vector2[] uv = new Vector2[cellCount * 4];

        int quadIndex = 0;

        // transition texture cell size
        float tw = 1f / TRANSITION_COLUMN_COUNT;
        // The loop below steps one cell at a time, so each quad is 1x1 and takes one atlas cell of
        // tw by th.
        float th = 1f / TRANSITION_ROW_COUNT;

        for (int i = 0; i < width; i += dx)
        {
            for (int j = 0; j < height; j += dy)
            {
                // Seeding from the world cell makes GetTransitionTexCell pick the same random
                // column and row for a cell on every rebuild.
                UnityEngine.Random.InitState((x + i) * 2 + y + j);

                var tileId = chunk.GetTransitionIdAt(x + i, y + j);
                var materialId = chunk.GetMaterialIdAt(x + i, y + j);

                // determine which texture columns/rows should we pick
                int texRow;
                int texCol;
                int[] uvIndex = new int[4];
                // Runs before the skip checks. That is harmless, because the generator is reseeded
                // for every cell.
                GetTransitionTexCell(tileId, out texRow, out texCol, uvIndex);

                // if empty transition, show nothing
                if (tileId <= 0)
                    continue;

                // do not draw over other materials
                if (materialId != currentMaterialId)
                    continue;

                // The default case returns -1 for transition ids that have no atlas entry, so
                // those cells get no quad.
                if (texRow < 0 || texCol < 0)
                    continue;

                vertices[quadIndex * 4] = new Vector3(i, 0, j);
                vertices[quadIndex * 4 + 1] = new Vector3(i + dx, 0, j);
                vertices[quadIndex * 4 + 2] = new Vector3(i, 0, j + dy);
                vertices[quadIndex * 4 + 3] = new Vector3(i + dx, 0, j + dy);

                triangles[quadIndex * 6] = quadIndex * 4 + 2;
                triangles[quadIndex * 6 + 1] = quadIndex * 4 + 1;
                triangles[quadIndex * 6 + 2] = quadIndex * 4;

                triangles[quadIndex * 6 + 3] = quadIndex * 4 + 2;
                triangles[quadIndex * 6 + 4] = quadIndex * 4 + 3;
                triangles[quadIndex * 6 + 5] = quadIndex * 4 + 1;

                // uvIndex chooses which vertex gets each atlas corner, which rotates the texture
                // in steps of 90 degrees. Example: for 0x06, vertex 3 gets the low corner and
                // vertex 0 the high one, a 180 degree turn compared with 0x09.
                uv[quadIndex * 4 + uvIndex[0]] = new Vector2(texCol * tw, texRow * th);
                uv[quadIndex * 4 + uvIndex[1]] = new Vector2((texCol + 1) * tw, texRow * th);
                uv[quadIndex * 4 + uvIndex[2]] = new Vector2(texCol * tw, (texRow + 1) * th);
                uv[quadIndex * 4 + uvIndex[3]] = new Vector2((texCol + 1) * tw, (texRow + 1) * th);

                quadIndex += 1;
            }
        }

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.RecalculateNormals();

        return mesh;
    }

    /// <summary>
    /// Maps a transition id to an atlas row, a random column and a corner permutation. Ids 0x03,
    /// 0x06, 0x0C and 0x09 use row 2; ids 0x01, 0x02, 0x04 and 0x08 use row 1; ids 0x10, 0x20, 0x40
    /// and 0x80 use row 0. Any other id gives -1 for both. The integer Range excludes its upper
    /// bound, so columns are 0 to 2.
    /// </summary>
    private void GetTransitionTexCell(int tileId, out int texRow, out int texCol, int[] uvIndex)
    {
        switch (tileId)
        {
            case 0x03: // left
                uvIndex[0] = 1;
                uvIndex[1] = 3;
                uvIndex[2] = 0;
                uvIndex[3] = 2;

                texRow = 0x02;
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x06: // top
                uvIndex[0] = 3;
                uvIndex[1] = 2;
                uvIndex[2] = 1;
                uvIndex[3] = 0;

                texRow = 0x02;
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x0C: // right
                uvIndex[0] = 2;
                uvIndex[1] = 0;
                uvIndex[2] = 3;
                uvIndex[3] = 1;

                texRow = 0x02;
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x09: // bottom
                uvIndex[0] = 0;
                uvIndex[1] = 1;
                uvIndex[2] = 2;
                uvIndex[3] = 3;

                texRow = 0x02;
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x02: // left-right
                uvIndex[0] = 3;
                uvIndex[1] = 2;
                uvIndex[2] = 1;
                uvIndex[3] = 0;

                // With an exclusive upper bound, Range(1, 2) always yields row 1.
                texRow = UnityEngine.Random.Range(1, 2);
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x01: // top-bottom
                uvIndex[0] = 1;
                uvIndex[1] = 3;
                uvIndex[2] = 0;
                uvIndex[3] = 2;

                texRow = UnityEngine.Random.Range(1, 2);
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x04: // left-right-top
                uvIndex[0] = 2;
                uvIndex[1] = 0;
                uvIndex[2] = 3;
                uvIndex[3] = 1;

                texRow = UnityEngine.Random.Range(1, 2);
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x08: // left-right-bottom
                uvIndex[0] = 0;
                uvIndex[1] = 1;
                uvIndex[2] = 2;
                uvIndex[3] = 3;

                texRow = UnityEngine.Random.Range(1, 2);
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x10: // all dir
                uvIndex[0] = 1;
                uvIndex[1] = 3;
                uvIndex[2] = 0;
                uvIndex[3] = 2;

                texRow = 0x00;
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x20: // top-right
                uvIndex[0] = 3;
                uvIndex[1] = 2;
                uvIndex[2] = 1;
                uvIndex[3] = 0;

                texRow = 0x00;
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x40: // top-left
                uvIndex[0] = 2;
                uvIndex[1] = 0;
                uvIndex[2] = 3;
                uvIndex[3] = 1;

                texRow = 0x00;
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            case 0x80: // bottom-left
                uvIndex[0] = 0;
                uvIndex[1] = 1;
                uvIndex[2] = 2;
                uvIndex[3] = 3;

                texRow = 0x00;
                texCol = UnityEngine.Random.Range(0, 3);
                break;

            default:
                texRow = -1;
                texCol = -1;
                break;
        }
    }

    /// <summary>
    /// Builds a single 2x2 quad spanning x from -0.5 to 1.5 and z from 0.5 to -1.5, with upward
    /// normals. Both triangles wind clockwise seen from above.
    /// </summary>
    public Mesh CreateGroundTile()
    {
        Mesh mesh = new Mesh();

        Vector3[] v = new Vector3[4];
        v[0] = new Vector3(-0.5f, 0, 0.5f);
        v[1] = new Vector3(1.5f, 0, 0.5f);
        v[2] = new Vector3(-0.5f, 0, -1.5f);
        v[3] = new Vector3(1.5f, 0, -1.5f);

        mesh.vertices = v;

        int[] tri = new int[6];
        tri[0] = 0;
        tri[1] = 1;
        tri[2] = 2;
        tri[3] = 1;
        tri[4] = 3;
        tri[5] = 2;

        mesh.triangles = tri;

        Vector3[] no = new Vector3[4];
        no[0] = Vector3.up;
        no[1] = Vector3.up;
        no[2] = Vector3.up;
        no[3] = Vector3.up;

        mesh.normals = no;

        Vector2[] uv = new Vector2[4];
        // The four corners map to a diamond in the upper half of the texture, with v between 0.5
        // and 1.
        uv[0] = new Vector2(0.5f, 1);
        uv[1] = new Vector2(1, 0.75f);
        uv[2] = new Vector2(0, 0.75f);
        uv[3] = new Vector2(0.5f, 0.5f);

        mesh.uv = uv;

        return mesh;
    }
}
