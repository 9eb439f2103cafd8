/*
 * Builds a flat polygon mesh from this object's descendant transforms and can make its material
 * blink through DOTween. Start creates the mesh once and sets alpha to 0. StartBlinking then
 * tweens the alpha back and forth. StopBlinking, which also runs on disable, kills the tween and
 * makes the mesh transparent again.
 */
using System;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PolygonMeshGenerator : MonoBehaviour
{
    public Material material; // メッシュに適用するマテリアル
    private MeshRenderer meshRenderer;

    private Tween blinkTween; // 明滅を制御するTween

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        GenerateMesh(); // メッシュ生成
        SetAlpha(0); // 初期状態で透明にしておく
    }

    void GenerateMesh()
    {
        // 子オブジェクトのポインターを取得
        Transform[] pointers = Array.FindAll(GetComponentsInChildren<Transform>(), t => t != transform);

        // Every descendant becomes a vertex, not only direct children, in hierarchy order; fewer
        // than three leaves no mesh built.
        if (pointers.Length < 3)
        {
            Debug.LogError("ポインターが3つ以上必要です。");
            return;
        }

        // 新しいメッシュを生成
        Mesh mesh = new Mesh();

        // 頂点配列
        Vector3[] vertices = new Vector3[pointers.Length];
        // A fan over n points needs n-2 triangles: 5 pointers give (0,1,2), (0,2,3) and (0,3,4).
        // The polygon fills correctly only when the points run in order around a convex outline,
        // and that order also sets the winding.
        int[] triangles = new int[(pointers.Length - 2) * 3];

        // 頂点の位置をポインターから設定
        for (int i = 0; i < pointers.Length; i++)
        {
            // Converted to local space so the mesh sits, relative to this object, where the
            // pointers were when it was built.
            vertices[i] = transform.InverseTransformPoint(pointers[i].position);
        }

        // 扇形ポリゴンのための三角形配列を生成
        for (int i = 0; i < pointers.Length - 2; i++)
        {
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = i + 1;
            triangles[i * 3 + 2] = i + 2;
        }

        // メッシュの頂点と三角形を設定
        mesh.vertices = vertices;
        mesh.triangles = triangles;

        // メッシュフィルターにメッシュを設定
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();
        meshFilter.mesh = mesh;

        // マテリアルを設定
        if (material != null)
        {
            meshRenderer.material = material;
        }
        else
        {
            Debug.LogWarning("マテリアルが設定されていません。");
        }

        // メッシュを更新
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    // メッシュの明滅を開始するメソッド
    public void StartBlinking(float alphaValue, float interval)
    {
        if (blinkTween != null && blinkTween.IsActive())
        {
            blinkTween.Kill();
        }

        // Reading meshRenderer.material gives this renderer its own material instance, so alpha
        // changes leave the shared asset alone. Each half takes interval / 2 and Yoyo loops
        // forever: interval 1 gives 0.5 s toward alphaValue and 0.5 s back to the starting alpha.
        blinkTween = DOTween.ToAlpha(
            () => meshRenderer.material.color,
            x => meshRenderer.material.color = x,
            alphaValue,
            interval / 2
        )
        .SetLoops(-1, LoopType.Yoyo)
        .OnStepComplete(() =>
        {
            // A blink to alpha 0 or below shows nothing, so it stops after its first step and
            // leaves the mesh invisible; any other blink runs until StopBlinking.
            if (alphaValue <= 0f)
            {
                StopBlinking();
            }
        });
    }

    // メッシュの明滅を停止するメソッド
    public void StopBlinking()
    {
        if (blinkTween != null && blinkTween.IsActive())
        {
            blinkTween.Kill();
        }
        SetAlpha(0); // 明滅が終わったら完全に透明にする
    }

    // アルファ値を設定するメソッド
    private void SetAlpha(float alpha)
    {
        Color color = meshRenderer.material.color;
        color.a = alpha;
        meshRenderer.material.color = color;
    }

    // このオブジェクトが非アクティブになるときの処理
    void OnDisable()
    {
        StopBlinking();
    }
}
