/*
 * Draws a chain of cubic Bezier segments through the points array, using one LineRenderer strip
 * per neighbouring pair, and fades those strips in and out with DOTween. Start builds every strip
 * at alpha 0 and then fades them to 1. FadeIn and FadeOut only act on the list that
 * DrawBezierCurves fills, so they do nothing before it has run. Each segment's two inner control
 * points sit one third and two thirds of the way along the straight line, pushed sideways in
 * opposite directions, which gives an S-shaped bend.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
    /// <summary>
    /// With n points there are n-1 segments, so fewer than two points draws nothing.
    /// </summary>
    public Transform[] points; // 制御点
    /// <summary>
    /// Samples per segment; it must be at least 2 so that t runs from exactly 0 to exactly 1.
    /// </summary>
    public int segmentCount = 50; // 曲線の分割数
    public float controlPointOffset = 2f; // 制御点のオフセット
    public GameObject lineRendererPrefab; // LineRendererのプレハブ
    public float fadeDuration = 1f; // フェードイン/フェードアウトの時間

    /// <summary>
    /// Strips created by DrawBezierCurves; FadeIn and FadeOut iterate over this list.
    /// </summary>
    private List<LineRenderer> lineRenderers = new List<LineRenderer>();

    void Start()
    {
        DrawBezierCurves();
        FadeIn();
    }

    void DrawBezierCurves()
    {
        // 既存のLineRendererを破棄
        foreach (var lineRenderer in lineRenderers)
        {
            // Removes the previous strips so a second call does not stack new curves on old ones.
            Destroy(lineRenderer.gameObject);
        }
        lineRenderers.Clear();

        for (int i = 0; i < points.Length - 1; i++)
        {
            // プレハブからLineRendererを生成
            LineRenderer newLineRenderer = Instantiate(lineRendererPrefab, transform).GetComponent<LineRenderer>();
            if (newLineRenderer == null)
            {
                Debug.LogError("LineRendererがプレハブにアタッチされていません");
                return;
            }
            lineRenderers.Add(newLineRenderer);

            newLineRenderer.positionCount = segmentCount;

            for (int j = 0; j < segmentCount; j++)
            {
                // For example, segmentCount 50 gives steps of 1/49, so j=0 gives t=0 (the start
                // point) and j=49 gives t=1 (the end point).
                float t = j / (float)(segmentCount - 1);
                // Positions are computed in world space and converted into this object's local
                // space, which is the parent of each strip.
                newLineRenderer.SetPosition(j, CalculateBezierPoint(
                    t,
                    transform.InverseTransformPoint(points[i].position),
                    transform.InverseTransformPoint(GetControlPoint(points[i], points[i + 1], controlPointOffset, 1f / 3f)),
                    transform.InverseTransformPoint(GetControlPoint(points[i], points[i + 1], -controlPointOffset, 2f / 3f)),
                    transform.InverseTransformPoint(points[i + 1].position)
                ));
            }

            // 初期状態で非表示にする
            SetLineAlpha(newLineRenderer, 0);
        }
    }

    /// <summary>
    /// Example: start (0,0,0), end (3,0,0), offset 2, t 1/3 gives midPoint (1,0,0); the direction
    /// (1,0,0) turned 90 degrees about world Y is (0,0,-1), so the result is (1,0,-2). If both ends
    /// coincide, the direction is zero and no sideways push occurs.
    /// </summary>
    Vector3 GetControlPoint(Transform start, Transform end, float offset, float t)
    {
        Vector3 direction = (end.position - start.position).normalized;
        Vector3 midPoint = Vector3.Lerp(start.position, end.position, t);
        return midPoint + Quaternion.Euler(0, 90, 0) * direction * offset;
    }

    /// <summary>
    /// Bernstein form of a cubic: t=0 returns p0, t=1 returns p3, and t=0.5 weights the points 1/8,
    /// 3/8, 3/8, 1/8.
    /// </summary>
    Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;

        return (uuu * p0) + (3 * uu * t * p1) + (3 * u * tt * p2) + (ttt * p3);
    }

    /// <summary>
    /// Renderer.material gives each strip its own material instance, so each alpha change affects
    /// only that strip.
    /// </summary>
    void SetLineAlpha(LineRenderer lineRenderer, float alpha)
    {
        // マテリアルのカラーを取得して、アルファ値を設定
        if (lineRenderer.material.HasProperty("_Color"))
        {
            Color color = lineRenderer.material.color;
            color.a = alpha;
            lineRenderer.material.color = color;
        }
        else
        {
            Debug.LogWarning("LineRenderer material does not have a _Color property");
        }
    }

    public void FadeIn()
    {
        foreach (var lineRenderer in lineRenderers)
        {
            // Stopping the running fade first keeps an opposite fade from fighting this one.
            DOTween.Kill(lineRenderer.material); // 既存のTweenをキャンセル
            // Reactivation is needed because a finished FadeOut deactivates the strip.
            lineRenderer.gameObject.SetActive(true);
            lineRenderer.material.DOFade(1, fadeDuration);
        }
    }

    public void FadeOut()
    {
        foreach (var lineRenderer in lineRenderers)
        {
            DOTween.Kill(lineRenderer.material); // 既存のTweenをキャンセル
            // A FadeIn called before this fade finishes kills the tween, so OnComplete does not
            // run and the strip stays active.
            lineRenderer.material.DOFade(0, fadeDuration).OnComplete(() =>
            {
                lineRenderer.gameObject.SetActive(false);
            });
        }
    }
}
