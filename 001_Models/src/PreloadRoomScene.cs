using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;  // Required for Coroutines

/// <summary>
/// Loads the Room scene in the background but holds off switching to it until ActivateRoomScene is
/// called.
/// </summary>
public class PreloadRoomScene : MonoBehaviour
{
    private AsyncOperation roomSceneLoading;

    void Start()
    {
        // Start preloading the Room scene as soon as this scene starts
        StartCoroutine(PreloadRoom());
    }

    // Coroutine to preload the Room scene
    IEnumerator PreloadRoom()
    {
        // Begin loading the Room scene asynchronously without activating it
        roomSceneLoading = SceneManager.LoadSceneAsync("Room");
        // While activation is held back, progress stops at 0.9 and isDone stays false, so this
        // loop logs every frame until activation.
        roomSceneLoading.allowSceneActivation = false;

        // Track the loading progress
        while (!roomSceneLoading.isDone)
        {
            Debug.Log($"Room Scene Loading Progress: {roomSceneLoading.progress * 100}%");
            yield return null;
        }
    }

    // Call this method when you need to activate the loaded Room scene
    public void ActivateRoomScene()
    {
        // This is null only before Start has begun the load.
        if (roomSceneLoading != null)
        {
            roomSceneLoading.allowSceneActivation = true;  // Activate the preloaded scene
        }
    }
}
