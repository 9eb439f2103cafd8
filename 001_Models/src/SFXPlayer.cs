/*
 * Forwards a sound-effect name to the AudioManager singleton, logging an error when no instance
 * exists.
 */
using UnityEngine;

public class SFXPlayer : MonoBehaviour
{
    public void PlaySFXFromAnimation(string sfxName)
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySFX(sfxName);
        }
        else
        {
            Debug.LogError("AudioManager instance is not found.");
        }
    }
}
