/*
 * Extension methods that convert between grid cells and Unity world positions, and draw a cell's
 * outline as editor gizmos. A cell's Y maps to world z and its Z maps to world y, so ToWorldPos
 * and FromWorldToCell swap these two axes in opposite directions.
 */
using GalsaNia.Core.Game;
using UnityEngine;

public static class CellExtensions
{
    /// <summary>
    /// Draws the unit square on the ground plane, starting at the cell's corner. When xed is true,
    /// both diagonals are added so the square is crossed out.
    /// </summary>
    public static void DrawGizmo(this Cell @this, Color color, bool xed = false)
    {
        Gizmos.color = color;
        Vector3 start = @this.ToWorldPos();
        Vector3 a = start + Vector3.right;
        Vector3 b = start + Vector3.forward;
        Vector3 c = b + Vector3.right;
        Gizmos.DrawLine(start, a);
        Gizmos.DrawLine(a, c);
        Gizmos.DrawLine(c, b);
        Gizmos.DrawLine(b, start);
        if (xed == false)
            return;
        Gizmos.DrawLine(c, start);
        Gizmos.DrawLine(b, a);
    }

    public static Vector3 CenterWorldPos(this Cell @this)
    {
        // Swaps Y and Z the same way ToWorldPos does, then moves to the middle of the square. The
        // height is fixed at 0.25, so the cell's Z is dropped.
        Vector3 center = new Vector3(@this.X, @this.Z, @this.Y);
        center.x += 0.5f;
        center.y = 0.25f;
        center.z += 0.5f;
        return center;
    }

    public static Vector3 CenterPos(this Cell @this)
    {
        // Unlike CenterWorldPos, this keeps X and Y in place without swapping, and replaces Z with
        // 0.25.
        Vector3 center = new Vector3(@this.X, @this.Y, @this.Z);
        center.x += 0.5f;
        center.y += 0.5f;
        center.z = 0.25f;
        return center;
    }

    public static Vector3 ToWorldPos(this Cell @this)
    {
        return new Vector3(@this.X, @this.Z, @this.Y);
    }

    public static Cell FromWorldToCell(this Vector3 @this)
    {
        // The int casts truncate toward zero, so world x = -0.5 gives cell X 0, not -1.
        return Cell.GetCell((int)@this.x, (int)(@this.z), (int)@this.y);
    }

    public static bool InPark(this Cell @this)
    {
        return @this.Y > 20;
    }
}
