/*
 * Empty marker attribute; HexTile applies it to its terrainType field.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}
