/*
 * Finds the scene's TileMover once at Start. The object moves only while the TileMover's
 * playerState is Idle and stays frozen where it is in any other state.
 */
using UnityEngine;

/// <summary>
/// Bobs the object above its starting local position while the player state is Idle.
/// </summary>
public class ObjectFloater : MonoBehaviour
{
    [Tooltip("Amplitude of the floating motion (upward range).")]
    public float floatAmplitude = 0.5f;

    [Tooltip("Frequency of the floating motion (how fast it oscillates).")]
    public float floatFrequency = 1f;

    private Vector3 localStartPosition;

    private HexEditor.TileMover tileMover;

    void Start()
    {
        localStartPosition = transform.localPosition;

        tileMover = FindObjectOfType<HexEditor.TileMover>();
        if (tileMover == null)
        {
            Debug.LogError("TileMover not found in the scene.");
        }
    }

    void Update()
    {
        if (tileMover != null && tileMover.playerState == HexEditor.PlayerState.Idle)
        {
            // The sine is shifted into 0..1, so the offset stays between 0 and floatAmplitude.
            // With frequency 1, one cycle takes a second: at time 0.25 the offset equals the full
            // amplitude.
            float floatOffset = floatAmplitude * (0.5f * (Mathf.Sin(Time.time * floatFrequency * Mathf.PI * 2) + 1));
            transform.localPosition = new Vector3(localStartPosition.x, localStartPosition.y + floatOffset, localStartPosition.z);
        }
    }
}
