using UnityEngine;

/// <summary>
/// Shared asset carrying the name of the map data the player chose.
/// </summary>
[CreateAssetMenu(fileName = "SelectedMapData", menuName = "HexEditor/SelectedMapData", order = 1)]
public class SelectedMapData : ScriptableObject
{
    //　The map state data selected by the player
    public string selectedMapDataName;
}
