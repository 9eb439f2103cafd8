/*
 * Snaps a world position to the nearest cell centre of a hex grid whose columns sit 1.5 × size
 * apart and whose odd columns are shifted half a row in z; Y is passed through unchanged.
 */
using UnityEngine;

public static class HexTileUtilities
{
    public static Vector3 CalculateSnapPosition(Vector3 originalPosition, float size)
    {
        float xSpacing = size * 2f;
        float zSpacing = Mathf.Sqrt(3) * size;

        float x = originalPosition.x;
        float z = originalPosition.z;

        // Calculate the grid position
        int gridX = Mathf.RoundToInt(x / (xSpacing * 0.75f));
        // Example with size 1: x 1.4 rounds to column 1, and z 1.0 gives round(0.577 − 0.5) = 0,
        // so the result is (1.5, y, 0.866).
        int gridZ = Mathf.RoundToInt(z / zSpacing - (gridX % 2 == 0 ? 0 : 0.5f));

        // Calculate the snapped position
        float snappedX = gridX * xSpacing * 0.75f;
        float snappedZ = gridZ * zSpacing + (gridX % 2 == 0 ? 0 : zSpacing / 2f);

        return new Vector3(snappedX, originalPosition.y, snappedZ);
    }
}
