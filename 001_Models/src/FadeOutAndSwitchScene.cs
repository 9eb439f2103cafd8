/*
 * On a button click, disables the button, drives the FadeInOut component each frame until its Fade
 * call reports true, then loads the named scene. The button is never re-enabled here, so only one
 * fade-and-load routine can start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FadeOutAndSwitchScene : MonoBehaviour
{
    [SerializeField] private Button fadeOutButton; // フェードアウトボタン
    [SerializeField] private FadeInOut fadeInOutComponent; // FadeInOutのインスタンス
    [SerializeField] private string targetSceneName = "Room"; // シーン切り替え先のシーン名

    void Start()
    {
        // ボタンにクリックイベントを追加
        fadeOutButton.onClick.AddListener(OnFadeOutButtonClicked);
    }

    private void OnFadeOutButtonClicked()
    {
        // ボタンを無効化し、フェードアウトとシーン切り替えのコルーチンを開始
        fadeOutButton.interactable = false;
        StartCoroutine(FadeOutAndSwitchSceneRoutine());
    }

    private System.Collections.IEnumerator FadeOutAndSwitchSceneRoutine()
    {
        // FadeInOutクラスのFadeメソッドを使ってフェードアウトを開始
        fadeInOutComponent.Fade(true);

        // フェードアウトが終了するのを待つ
        while (true)
        {
            // Fade(true) is called again every frame, and its return value is the only completion
            // signal: LoadScene runs only after a frame in which it returns true.
            if (fadeInOutComponent.Fade(true))
            {
                break;
            }
            yield return null;
        }

        // フェードアウトが終わった後にシーン切り替え
        SceneManager.LoadScene(targetSceneName);
    }
}
