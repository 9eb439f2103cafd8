using UnityEngine;

/// <summary>
/// Shared asset holding one flag for whether the player is entering the map for the first time.
/// </summary>
[CreateAssetMenu(fileName = "FirstMapIn", menuName = "ScriptableObjects/FirstMapIn", order = 1)]
public class FirstMapIn : ScriptableObject
{
    // Propety of whether the player has entered the game for the first time
    public bool isFirstMapIn;
}
