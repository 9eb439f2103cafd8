using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 直前のシーン名を覚えておく（シーンを跨いで残る）
/// </summary>
public class SceneTracker : MonoBehaviour
{
    public static SceneTracker Instance { get; private set; }

    public string PreviousSceneName { get; private set; } = "";
    private string currentSceneName = "";

    private void Awake()
    {
        // The first instance wins. A duplicate is destroyed before it can subscribe or overwrite
        // the names.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // The starting scene is recorded here, so after the first load PreviousSceneName holds it
        // rather than "".
        currentSceneName = SceneManager.GetActiveScene().name;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        // Only the live instance unsubscribes and clears Instance, so a destroyed duplicate leaves
        // both untouched.
        if (Instance == this)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Instance = null;
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Every load, additive ones included, shifts the names, because mode is not checked.
        PreviousSceneName = currentSceneName;
        currentSceneName = scene.name;
    }
}
