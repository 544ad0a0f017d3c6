/*
 * Draws an X of two diagonals with half-width size; size 1 at the origin spans (-1,-1) to (1,1)
 * and (-1,1) to (1,-1).
 */
using UnityEngine;

public class DebugExt {
    public static void DrawCross(Vector2 position, float size) {
        Debug.DrawLine(position + new Vector2(-size, -size), position + new Vector2(size, size));
        Debug.DrawLine(position + new Vector2(-size, size), position + new Vector2(size, -size));
    }
}
