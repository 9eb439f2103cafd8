using UnityEngine;

/// <summary>
/// Sets the scene-wide fog from the selected map's world number and reapplies it every frame.
/// </summary>
public class FogController : MonoBehaviour
{
    [Header("Selected Map Data")]
    public SelectedMapData selectedMapData;  // SelectedMapData ScriptableObject

    // Fog Settings
    public bool enableFog = true;
    public FogMode fogMode = FogMode.Linear;

    // Fog Color based on the world
    [Header("Fog Colors")]
    public Color colorForWorld1 = Color.green;
    public Color colorForWorld2 = Color.blue;
    public Color colorForWorld3 = Color.red;
    public Color colorForWorld4 = Color.yellow;
    public Color colorForWorld5 = Color.magenta;
    public Color defaultColor = Color.gray;

    // Fog visibility settings
    public float startDistance = 10f;
    public float endDistance = 60f;
    public float fogDensity = 0.5f;
    public bool applyFogToSkybox = true;

    private Color fogColor;

    /// <summary>
    /// Picks the fog colour once at start, so a map changed later keeps the colour chosen here
    /// until the next Start.
    /// </summary>
    void Start()
    {
        // Check if SelectedMapData is available before processing the fog color
        if (selectedMapData != null && !string.IsNullOrEmpty(selectedMapData.selectedMapDataName))
        {
            SetFogColorBasedOnSelectedMapData();
        }
        else
        {
            Debug.LogWarning("SelectedMapData is not assigned or selectedMapDataName is empty.");
            fogColor = defaultColor;  // If data isn't available, set the fog to default color
        }

        // Runs after the colour is chosen, so the first frame already uses the world colour or the
        // default.
        ApplyFogSettings();  // Apply the fog settings to RenderSettings
    }

    /// <summary>
    /// Reapplying each frame keeps RenderSettings matching these fields when they are edited in the
    /// Inspector at run time.
    /// </summary>
    void Update()
    {
        // Dynamically apply fog settings in case it's needed for real-time changes
        ApplyFogSettings();
    }

    private void SetFogColorBasedOnSelectedMapData()
    {
        if (selectedMapData == null)
        {
            Debug.LogWarning("SelectedMapData is null.");
            fogColor = defaultColor;
            return;
        }

        string mapName = selectedMapData.selectedMapDataName;

        if (string.IsNullOrEmpty(mapName))
        {
            Debug.LogWarning("selectedMapDataName is empty.");
            fogColor = defaultColor;
            return;
        }

        // Parse the world part (e.g., "1" from "w1-s2")
        int worldIndex = ParseWorldIndex(mapName);

        // If parsing fails, stop the process
        if (worldIndex == -1)
        {
            fogColor = defaultColor;
            return;
        }

        // Switch fog color based on the world index
        switch (worldIndex)
        {
            case 1:
                fogColor = colorForWorld1;
                break;
            case 2:
                fogColor = colorForWorld2;
                break;
            case 3:
                fogColor = colorForWorld3;
                break;
            case 4:
                fogColor = colorForWorld4;
                break;
            case 5:
                fogColor = colorForWorld5;
                break;
            default:
                fogColor = defaultColor;
                break;
        }

        Debug.Log($"Fog color set to {fogColor} based on world index {worldIndex}.");
    }

    /// <summary>
    /// Returns the number after a leading 'w' in the part before the only '-', for example "w3-s2"
    /// gives 3 and "W12-1" gives 12; returns -1 otherwise.
    /// </summary>
    private int ParseWorldIndex(string mapName)
    {
        // Split the map name into parts (assuming the format is w{number}-{number})
        string[] splitName = mapName.Split('-');
        // Names with no dash or with two or more dashes are rejected, for example "w1-s2-x".
        if (splitName.Length != 2)
        {
            Debug.LogError("Invalid map name format: " + mapName + ". Expected format 'w-s'.");
            return -1;
        }

        string worldPart = splitName[0];  // e.g., "w1" or "w3"

        // Check if worldPart starts with 'w' and can be parsed into an integer
        if (worldPart.Length < 2 || !worldPart.StartsWith("w", System.StringComparison.OrdinalIgnoreCase))
        {
            Debug.LogError("Invalid world part in map name: " + worldPart + ". Expected to start with 'w'.");
            return -1;
        }

        string worldIndexStr = worldPart.Substring(1);  // Remove 'w' to get "1" from "w1"

        if (int.TryParse(worldIndexStr, out int worldIndex))
        {
            return worldIndex;
        }

        Debug.LogError("Unable to parse world index from: " + worldIndexStr + ".");
        return -1; // Invalid world index
    }

    private void ApplyFogSettings()
    {
        // Apply fog settings dynamically
        RenderSettings.fog = enableFog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogMode = fogMode;

        // Different settings based on the fog mode
        if (fogMode == FogMode.Linear)
        {
            RenderSettings.fogStartDistance = startDistance;
            RenderSettings.fogEndDistance = endDistance;
        }
        else
        {
            RenderSettings.fogDensity = fogDensity;
        }

        RenderSettings.fog = enableFog && applyFogToSkybox; // Applying fog to the skybox
    }
}
