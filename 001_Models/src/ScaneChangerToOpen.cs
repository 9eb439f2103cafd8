/*
 * Plays a sound, then polls fadeInOut.Fade(true, 1.0f) each frame until it returns true, and only
 * then loads the Open scene, so the load waits for the fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScaneChangerToOpen : MonoBehaviour
{
    public FadeInOut fadeInOut;

    public void PushButtonSceneChangeToOpen()
    {
        // SEをオープンを開幕するのとともに鳴らす
        AudioManager.Instance.PlaySFX("突入");

        // フェード後にシーンを切り替えるコルーチン
        StartCoroutine(SceneChangeCoroutine());
    }

    private IEnumerator SceneChangeCoroutine()
    {
        // フェードが完了するのを待つ
        while (!fadeInOut.Fade(true, 1.0f))
        {
            yield return null;
        }

        // シーンをロードする
        SceneLoader.LoadScene(SceneNames.Open);
    }
}
