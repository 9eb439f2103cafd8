/*
 * Starts a coroutine that plays a sound, polls fadeInOut.Fade(true, 1.0f) every frame until it
 * returns true, and then loads the Nanido scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneChangeToMap : MonoBehaviour
{
    public FadeInOut fadeInOut;

    public void PushButtonSceneChangeToMap()
    {
        // フェードが完了した後にマップへ移行する
        StartCoroutine(SceneChangeCoroutine());
    }

    private IEnumerator SceneChangeCoroutine()
    {
        AudioManager.Instance.PlaySFX("突入");

        // フェードが完了するのを待つ
        while (!fadeInOut.Fade(true, 1.0f))
        {
            yield return null;
        }

        // シーンをロードする
        SceneLoader.LoadScene(SceneNames.Nanido);
    }
}
