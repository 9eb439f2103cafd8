/*
 * Builds a five-vertex, downward-pointing pyramid with a rhombus top and assigns it as the shared
 * mesh. The mesh is rebuilt whenever a value is edited, including in edit mode. The shape is
 * centred on the origin: the top face sits at half the height and the tip at minus half the
 * height.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[ExecuteInEditMode] // エディタ上でリアルタイムに変更を反映
public class InvertedPyramid : MonoBehaviour
{
    [Header("Pyramid Settings")]
    [Tooltip("The height of the inverted pyramid.")]
    public float height = 1f;

    [Tooltip("The length of the long diagonal of the rhombus top.")]
    public float longDiagonal = 1f;

    [Tooltip("The ratio of the short diagonal to the long diagonal.")]
    [Range(0.1f, 1f)]
    public float shortDiagonalRatio = 0.5f; // 短い対角線の比率

    private MeshFilter meshFilter;

    // エディタ上で値が変更されると自動的に呼ばれる
    private void OnValidate()
    {
        // 高さと長い対角線は負の値にならないように制限
        height = Mathf.Abs(height);
        longDiagonal = Mathf.Abs(longDiagonal);

        // メッシュを更新
        UpdateMesh();
    }

    private void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
    }

    private void UpdateMesh()
    {
        // OnValidate can run before Awake, so the filter is fetched here if it is still missing.
        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
        }

        Mesh mesh = new Mesh();

        // 短い対角線の長さを計算
        float shortDiagonal = longDiagonal * shortDiagonalRatio;

        // With longDiagonal 2 and ratio 0.5, the rhombus spans x from -1 to 1 and z from -0.5 to
        // 0.5.
        Vector3 topFront = new Vector3(longDiagonal / 2, height / 2, 0); // 菱形の右（前）
        Vector3 topBack = new Vector3(0, height / 2, shortDiagonal / 2); // 菱形の上（後）
        Vector3 topRight = new Vector3(-longDiagonal / 2, height / 2, 0); // 菱形の左（右）
        Vector3 topLeft = new Vector3(0, height / 2, -shortDiagonal / 2); // 菱形の下（左）
        Vector3 bottom = new Vector3(0, -height / 2, 0); // 逆三角形の頂点

        Vector3[] vertices = {
            topFront, topBack, topRight, topLeft, bottom
        };

        // Vertices are shared between faces, so RecalculateNormals averages normals across the
        // edges and the shading comes out smooth rather than faceted.
        int[] triangles = {
            0, 2, 1,  // 上面 (菱形) 1
            0, 3, 2,  // 上面 (菱形) 2
            0, 1, 4,  // 側面 1
            1, 2, 4,  // 側面 2
            2, 3, 4,  // 側面 3
            3, 0, 4   // 側面 4
        };

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        meshFilter.sharedMesh = mesh;
    }
}
