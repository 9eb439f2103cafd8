using UnityEngine;

/// <summary>
/// 画面全体を覆う黒いパネルのフェード。CanvasGroupのalphaを毎フレーム目標値へ動かす
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class FadeInOut : MonoBehaviour
{
    /// <summary>
    /// At 1, a full fade from 0 to 1 takes about one second.
    /// </summary>
    [SerializeField] private float fadeSpeed = 1f; // 1秒あたりのalphaの変化量
    private CanvasGroup group;
    private float targetAlpha;
    private bool isFading;

    // 非アクティブのまま呼ばれても使えるよう、初めて使う時に取得する
    private CanvasGroup canvasGroup
    {
        get
        {
            if (group == null)
            {
                group = GetComponent<CanvasGroup>();
                if (group == null)
                {
                    group = gameObject.AddComponent<CanvasGroup>();
                }
            }
            return group;
        }
    }

    /// <summary>
    /// toBlack なら maxAlpha まで暗く、そうでなければ透明へ。呼ぶたびに目標を設定し、
    /// 以降は Update で進む。目標に達していれば true
    /// </summary>
    public bool Fade(bool toBlack, float maxAlpha = 1f)
    {
        targetAlpha = toBlack ? maxAlpha : 0f;
        // If alpha already equals the target, nothing fades and the call returns true straight
        // away.
        isFading = canvasGroup.alpha != targetAlpha;
        if (isFading && !gameObject.activeSelf)
        {
            gameObject.SetActive(true); // 非アクティブだとUpdateが回らない
        }
        // 暗くし始めたら下のUIを押せないようにする
        canvasGroup.blocksRaycasts = targetAlpha > 0f || canvasGroup.alpha > 0f;
        return !isFading;
    }

    // すぐに黒くする
    public void BrackOut(float alpha)
    {
        canvasGroup.alpha = alpha;
        targetAlpha = alpha;
        isFading = false;
        canvasGroup.blocksRaycasts = alpha > 0f;
    }

    private void Update()
    {
        if (!isFading)
        {
            return;
        }
        float step = fadeSpeed * Time.deltaTime;
        float alpha = canvasGroup.alpha;
        // The step is clamped to the target, so the equality test below is exact. Example: alpha
        // 0.5, target 1, speed 1, one 1/60 s frame gives about 0.517.
        canvasGroup.alpha = alpha < targetAlpha ? Mathf.Min(alpha + step, targetAlpha) : Mathf.Max(alpha - step, targetAlpha);
        if (canvasGroup.alpha == targetAlpha)
        {
            isFading = false;
            canvasGroup.blocksRaycasts = targetAlpha > 0f;
        }
    }
}
