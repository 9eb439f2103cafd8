/*
 * Loads scenes by the name of a SceneNames value, either at once or through the scene's
 * LoadingScreenManager, which is found on first use and cached.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneLoader
{
    private static LoadingScreenManager loadingScreenController;

    public static void LoadScene(SceneNames scene)
    {
        SceneManager.LoadScene(scene.ToString());
    }

    public static void LoadSceneAsync(SceneNames scene)
    {
        // A destroyed manager also compares equal to null, so the cache is refilled after it goes
        // away.
        if (loadingScreenController == null)
        {
            loadingScreenController = Object.FindObjectOfType<LoadingScreenManager>();

            if (loadingScreenController == null)
            {
                Debug.LogError("LoadingScreenController is not found in the scene.");
                return;
            }
        }

        loadingScreenController.StartLoading(scene.ToString());
    }
}
