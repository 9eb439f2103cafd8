/*
 * Drives a FadeInOut overlay through coroutines. TriggerFadeIn and TriggerFadeOut each stop the
 * fade that is running before they start their own, so only one coroutine polls fadeInOut at a
 * time. Each coroutine calls Fade once per frame until it returns true, then clears
 * currentFadeCoroutine.
 */
using System.Collections;
using UnityEngine;

// アニメーション制御用クラス
public class AnimFade : MonoBehaviour
{
    public FadeInOut fadeInOut;
    /// <summary>
    /// Handle of the running fade, kept so the next trigger can stop it. It is null once a fade has
    /// finished.
    /// </summary>
    private Coroutine currentFadeCoroutine;

    public void TriggerFadeIn()
    {
        if (fadeInOut != null)
        {
            if (currentFadeCoroutine != null)
            {
                StopCoroutine(currentFadeCoroutine);
            }
            currentFadeCoroutine = StartCoroutine(FadeIn());
        }
    }

    public void TriggerFadeOut()
    {
        if (fadeInOut != null)
        {
            if (currentFadeCoroutine != null)
            {
                StopCoroutine(currentFadeCoroutine);
            }
            currentFadeCoroutine = StartCoroutine(FadeOut());
        }
    }

    public void TriggerBlackOut()
    {
        if (fadeInOut != null)
        {
            if (currentFadeCoroutine != null)
            {
                StopCoroutine(currentFadeCoroutine);
            }
            // Any pending fade is stopped first so that a coroutine still running cannot keep
            // calling Fade on later frames after the black-out.
            fadeInOut.BrackOut(1);
        }
    }

    private IEnumerator FadeIn()
    {
        while (!fadeInOut.Fade(false, 1)) // FadeOutを使用して黒い画面からアニメーションを開始
        {
            yield return null;
        }
        // The overlay is switched off only after Fade reports completion. FadeOut turns it back on
        // before it starts.
        fadeInOut.gameObject.SetActive(false); // フェード完了後に非アクティブ化
        currentFadeCoroutine = null;
    }

    private IEnumerator FadeOut()
    {

        fadeInOut.gameObject.SetActive(true); // フェード開始前にアクティブ化

        while (!fadeInOut.Fade(true, 0.3f)) // FadeInを使用してアニメーションを黒い画面に隠す
        {
            yield return null;
        }
        currentFadeCoroutine = null;
    }
}
