/*
 * Shows a player's planned route on the hex board as a LineRenderer line and marks the destination
 * with one spawned effect object. Start creates the line renderer once. DrawPath and UpdatePath
 * turn tile-top positions into line points, adding a curved arc wherever neighbouring points
 * differ in height. ShrinkPath and ClearPath edit or empty those points. Every line method does
 * nothing until Start has created the instance, so calls made before Start, or with no prefab,
 * draw nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HexEditor
{
    /// <summary>
    /// 六角形タイルのパスを視覚化するクラス。プレイヤーの移動経路や目標地点をエフェクトで表示する。
    /// </summary>
    public class PathVisualizer : MonoBehaviour
    {
        // 目標地点を示すエフェクトのプレハブ。
        public GameObject targetEffectPrefab;
        // パスを線で可視化するための LineRenderer プレハブ。
        public LineRenderer lineRendererPrefab;

        /// <summary>
        /// Raises every line point by this amount so the line sits above the tile surfaces;
        /// ShrinkPath adds the same offset when matching the player position.
        /// </summary>
        public float lineHeightOffset = 0.1f;
        public float jumpHeight = 2.0f;

        // 実際に目標地点を示すエフェクトのインスタンス
        private GameObject targetEffectInstance;
        // 実際にパスを描画する LineRenderer のインスタンス
        private LineRenderer lineRendererInstance;

        /// <summary>
        /// コンポーネントが初期化される時に呼び出されるメソッド。LineRendererの設定を行う。
        /// </summary>
        void Start()
        {
            // Without a prefab the instance stays null, and every line method below then returns
            // without drawing.
            if (lineRendererPrefab != null)
            {
                lineRendererInstance = Instantiate(lineRendererPrefab);
                lineRendererInstance.positionCount = 0; // 初期化時に線を非表示に設定
            }
        }

        /// <summary>
        /// 目標地点にエフェクトを表示するメソッド。
        /// </summary>
        /// <param name="position">目標地点の位置。</param>
        public void ShowTargetEffect(Vector3 position)
        {
            // Only one effect object exists at a time: the first call spawns it and later calls
            // just move it. If the prefab is missing and no instance exists, nothing is shown.
            if (targetEffectInstance == null && targetEffectPrefab != null)
            {
                targetEffectInstance = Instantiate(targetEffectPrefab, position, Quaternion.identity);
            }
            else if (targetEffectInstance != null)
            {
                targetEffectInstance.transform.position = position;
            }
        }

        /// <summary>
        /// 目標地点に表示されたエフェクトを削除するメソッド。
        /// </summary>
        public void HideTargetEffect()
        {
            // The field keeps its reference after Destroy; ShowTargetEffect spawns a fresh
            // instance only once Unity's overloaded null comparison reports the destroyed object
            // as null.
            if (targetEffectInstance != null)
            {
                Destroy(targetEffectInstance);
            }
        }

        /// <summary>
        /// パスを描画するメソッド。指定されたパスに基づいて線を描画する。
        /// </summary>
        /// <param name="path">描画するパスの座標配列。</param>
        public void DrawPath(Vector3[] path, float jumpHeight)
        {
            if (lineRendererInstance != null)
            {
                // The jumpHeight argument, not the field of the same name, scales the arcs below.
                // Each entry of path is a tile-top position, and each gets lineHeightOffset added.
                List<Vector3> points = new List<Vector3>();

                // Each segment adds its start (and the arc of a jump); the last point is added once
                // after the loop. An empty path draws nothing; a single-point path gives just that
                // point.
                for (int i = 0; i < path.Length - 1; i++)
                {
                    Vector3 start = path[i] + new Vector3(0, lineHeightOffset, 0);
                    Vector3 end = path[i + 1] + new Vector3(0, lineHeightOffset, 0);
                    points.Add(start);

                    // A height change of more than 0.1 between consecutive points counts as a
                    // jump; flat steps get a straight segment.
                    if (Mathf.Abs(start.y - end.y) > 0.1f) // ジャンプの条件
                    {
                        Vector3 control = (start + end) / 2;
                        // The control point sits above the midpoint by the height difference times
                        // jumpHeight. Example: start y 0.1, end y 1.1 and jumpHeight 2 give
                        // control y 0.6 + 2 = 2.6. The curve then peaks at t = 0.5 with y =
                        // 0.25·0.1 + 0.5·2.6 + 0.25·1.1 = 1.6.
                        control.y += Mathf.Abs(end.y - start.y) * jumpHeight; // ジャンプの高さを制御点に反映

                        int pointsOnArc = 10; // 放物線の点の数
                        // j runs from 1 to 9, so each arc adds nine interior points; t = 0 and t =
                        // 1 are the segment's own start and end, which are added elsewhere.
                        for (int j = 1; j < pointsOnArc; j++)
                        {
                            float t = (float)j / pointsOnArc;
                            // Quadratic Bézier: (1−t)²·start + 2(1−t)t·control + t²·end.
                            Vector3 point = Mathf.Pow(1 - t, 2) * start + 2 * (1 - t) * t * control + Mathf.Pow(t, 2) * end;
                            points.Add(point);
                        }
                    }
                }

                if (path.Length > 0) points.Add(path[path.Length - 1] + new Vector3(0, lineHeightOffset, 0));
                // positionCount is set before SetPositions so the renderer draws exactly the
                // points built here, replacing any earlier line.
                lineRendererInstance.positionCount = points.Count;
                lineRendererInstance.SetPositions(points.ToArray());
            }
        }

        /// <summary>
        /// パスをクリアするメソッド。LineRenderer の位置情報をリセットする。
        /// </summary>
        public void ClearPath()
        {
            if (lineRendererInstance != null)
            {
                lineRendererInstance.positionCount = 0;
            }
        }

        /// <summary>
        /// パスの始点をプレイヤーの現在位置に合わせるメソッド。
        /// </summary>
        /// <param name="currentPosition">プレイヤーの現在の位置。</param>
        public void ShrinkPath(Vector3 currentPosition)
        {
            // Needs at least two points; a shorter line is left unchanged.
            if (lineRendererInstance != null && lineRendererInstance.positionCount > 1)
            {
                Vector3[] positions = new Vector3[lineRendererInstance.positionCount];
                lineRendererInstance.GetPositions(positions);

                // Only the first point is touched, and only when the player is already within 0.1
                // of it. This snaps the start to the exact player position; passed points are not
                // removed.
                if (Vector3.Distance(positions[0], currentPosition + new Vector3(0, lineHeightOffset, 0)) < 0.1f) // プレイヤーがタイルの中心に到達した場合
                {
                    positions[0] = currentPosition + new Vector3(0, lineHeightOffset, 0);
                }

                lineRendererInstance.SetPositions(positions);
            }
        }

        /// <summary>
        /// Builds and applies the same point list as DrawPath, with identical jump detection and
        /// arc sampling.
        /// </summary>
        public void UpdatePath(Vector3[] path, float jumpHeight)
        {
            if (lineRendererInstance != null)
            {
                List<Vector3> points = new List<Vector3>();

                for (int i = 0; i < path.Length - 1; i++)
                {
                    Vector3 start = path[i] + new Vector3(0, lineHeightOffset, 0);
                    Vector3 end = path[i + 1] + new Vector3(0, lineHeightOffset, 0);
                    points.Add(start);

                    if (Mathf.Abs(start.y - end.y) > 0.1f) // ジャンプの条件
                    {
                        Vector3 control = (start + end) / 2;
                        control.y += Mathf.Abs(end.y - start.y) * jumpHeight; // ジャンプの高さを制御点に反映

                        int pointsOnArc = 10; // 放物線の点の数
                        for (int j = 1; j < pointsOnArc; j++)
                        {
                            float t = (float)j / pointsOnArc;
                            Vector3 point = Mathf.Pow(1 - t, 2) * start + 2 * (1 - t) * t * control + Mathf.Pow(t, 2) * end;
                            points.Add(point);
                        }
                    }
                }

                if (path.Length > 0) points.Add(path[path.Length - 1] + new Vector3(0, lineHeightOffset, 0));
                lineRendererInstance.positionCount = points.Count;
                lineRendererInstance.SetPositions(points.ToArray());
            }
        }
    }
}
