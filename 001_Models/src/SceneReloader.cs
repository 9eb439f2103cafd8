/*
 * Exposes a public method that reloads the currently active scene by its name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneReloader : MonoBehaviour
{
    public void ReloadCurrentScene()
    {
        // 現在のアクティブなシーンの名前を取得してリロード
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
