/*
 * Builds flat MeshColliders from marker transforms. The children of this object's first child, and
 * optionally of its second child, are polygon corners taken in hierarchy order and converted into
 * this object's local space. Each point list is triangulated on the X-Z plane by ear clipping, and
 * its triangles are flipped when the summed normal points down. Each mesh is added as a new
 * MeshCollider component on this object and written to firstMeshCollider or secondMeshCollider.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PolygonMeshColliderGenerator : MonoBehaviour
{
    private List<Vector3> cachedShapeVertices = new List<Vector3>();
    public MeshCollider firstMeshCollider;
    public MeshCollider secondMeshCollider;

    void Start()
    {
        CacheShapeFromFirstChild();
        GenerateMeshColliders();
    }

    /// <summary>
    /// Requires at least one child; corners are stored as local positions at Start, so later moves
    /// of the markers do not change the collider.
    /// </summary>
    private void CacheShapeFromFirstChild()
    {
        // 最初の子オブジェクトを取得
        Transform firstChild = transform.GetChild(0);

        // 子オブジェクトの子が存在するかチェック
        if (firstChild.childCount > 0)
        {
            foreach (Transform point in firstChild)
            {
                // ポインターの位置を取得し、ローカル座標に変換する
                Vector3 globalPosition = point.position;
                Vector3 localPosition = transform.InverseTransformPoint(globalPosition);

                // ローカル座標をキャッシュ
                cachedShapeVertices.Add(localPosition);
            }
        }
        else
        {
            Debug.LogError("最初の子の子オブジェクトが存在しません。");
        }
    }

    private void GenerateMeshColliders()
    {
        // キャッシュされた形状から最初のポリゴンコライダーを生成
        if (cachedShapeVertices.Count >= 3)
        {
            Mesh firstMesh = GenerateMeshFromCachedShape();
            firstMeshCollider = ApplyMeshCollider(firstMesh);
        }
        else
        {
            Debug.LogError("事前にキャッシュされた形状の頂点が不足しています。");
        }

        // 2番目の子オブジェクトから2番目のポリゴンコライダーを生成
        if (transform.childCount > 1)
        {
            Transform secondChild = transform.GetChild(1);
            if (secondChild.childCount > 0)
            {
                Mesh secondMesh = GenerateMeshFromChild(secondChild);
                // ApplyMeshCollider returns null for a null mesh, so a second child with fewer
                // than three markers sets secondMeshCollider to null.
                secondMeshCollider = ApplyMeshCollider(secondMesh);
            }
        }
    }

    private Mesh GenerateMeshFromCachedShape()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = cachedShapeVertices.ToArray();

        int[] triangles = Triangulate(cachedShapeVertices);
        mesh.triangles = triangles;

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        // 法線の向きをチェック
        if (IsMeshFlipped(mesh))
        {
            Debug.LogWarning("法線が内側を向いています。頂点の順序を反転させます。");
            FlipMeshNormals(mesh);
        }

        return mesh;
    }

    private Mesh GenerateMeshFromChild(Transform child)
    {
        List<Vector3> vertices = new List<Vector3>();

        // 子オブジェクト内のポインターを取得してローカル座標を計算
        foreach (Transform point in child)
        {
            Vector3 globalPosition = point.position;
            Vector3 localPosition = transform.InverseTransformPoint(globalPosition);
            vertices.Add(localPosition);
        }

        if (vertices.Count < 3)
        {
            Debug.LogError("ポインターが3つ以上必要です。");
            return null;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();

        int[] triangles = Triangulate(vertices);
        mesh.triangles = triangles;

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        // 法線の向きをチェック
        if (IsMeshFlipped(mesh))
        {
            Debug.LogWarning("法線が内側を向いています。頂点の順序を反転させます。");
            FlipMeshNormals(mesh);
        }

        return mesh;
    }

    private MeshCollider ApplyMeshCollider(Mesh mesh)
    {
        if (mesh == null)
            return null;

        MeshCollider collider = gameObject.AddComponent<MeshCollider>();
        collider.sharedMesh = mesh;
        return collider;
    }

    // 三角形分割の簡易実装（EarClipping法）
    private int[] Triangulate(List<Vector3> vertices)
    {
        List<int> indices = new List<int>();
        if (vertices.Count < 3)
            return indices.ToArray();

        int[] V = new int[vertices.Count];
        // The signed area gives the winding: a positive area keeps the corners in order, otherwise
        // the slot table V is filled backwards so ears are always tested in the same winding.
        if (Area(vertices) > 0.0f)
        {
            for (int v = 0; v < vertices.Count; v++)
                V[v] = v;
        }
        else
        {
            for (int v = 0; v < vertices.Count; v++)
                V[v] = (vertices.Count - 1) - v;
        }

        int n = vertices.Count;
        int nv = n;
        // count limits how many slots can be tried without finding an ear; when it runs out, as
        // with self-crossing or degenerate outlines, the triangles found so far are returned.
        int count = 2 * n;
        for (int m = 0, v = nv - 1; nv > 2;)
        {
            if ((count--) <= 0)
                return indices.ToArray();

            int u = v;
            if (nv <= u)
                u = 0;
            v = u + 1;
            if (nv <= v)
                v = 0;
            int w = v + 1;
            if (nv <= w)
                w = 0;

            // For a unit square with corners (0,0), (1,0), (1,1), (0,1) in X-Z, the first try is
            // slots 3, 0, 1, which passes Snip, so triangle 3-0-1 is added and slot 0 is removed;
            // the remaining slots then give triangle 1-2-3.
            if (Snip(vertices, u, v, w, nv, V))
            {
                int a, b, c, s, t;
                a = V[u];
                b = V[v];
                c = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                // Removing slot v shifts later slots down, and count restarts because an ear was
                // found; a simple polygon of n corners ends with n-2 triangles.
                for (s = v, t = v + 1; t < nv; s++, t++)
                    V[s] = V[t];
                nv--;
                count = 2 * nv;
            }
        }

        // Reversing the whole list also reverses each triple, flipping every triangle's winding;
        // the square above ends as 3-2-1, 1-0-3.
        indices.Reverse();
        return indices.ToArray();
    }

    private float Area(List<Vector3> vertices)
    {
        int n = vertices.Count;
        float A = 0.0f;
        // Shoelace sum over the X-Z plane, with p trailing q so the closing edge from the last
        // corner to the first is included; the unit square gives 2 × 0.5 = 1.
        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            Vector3 pVal = vertices[p];
            Vector3 qVal = vertices[q];
            A += pVal.x * qVal.z - qVal.x * pVal.z;
        }
        return A * 0.5f;
    }

    private bool Snip(List<Vector3> vertices, int u, int v, int w, int n, int[] V)
    {
        Vector3 A = vertices[V[u]];
        Vector3 B = vertices[V[v]];
        Vector3 C = vertices[V[w]];
        // A cross product below Mathf.Epsilon means the corner at B is reflex or the three points
        // are collinear, so it cannot be an ear.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.z - A.z)) - ((B.z - A.z) * (C.x - A.x))))
            return false;

        for (int p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
                continue;

            Vector3 P = vertices[V[p]];
            // A remaining corner inside the candidate or on its edges rules it out, since
            // InsideTriangle accepts zero cross products.
            if (InsideTriangle(A, B, C, P))
                return false;
        }

        return true;
    }

    private bool InsideTriangle(Vector3 A, Vector3 B, Vector3 C, Vector3 P)
    {
        float ax, az, bx, bz, cx, cz, apx, apz, bpx, bpz, cpx, cpz;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; az = C.z - B.z;
        bx = A.x - C.x; bz = A.z - C.z;
        cx = B.x - A.x; cz = B.z - A.z;
        apx = P.x - A.x; apz = P.z - A.z;
        bpx = P.x - B.x; bpz = P.z - B.z;
        cpx = P.x - C.x; cpz = P.z - C.z;

        aCROSSbp = ax * bpz - az * bpx;
        cCROSSap = cx * apz - cz * apx;
        bCROSScp = bx * cpz - bz * cpx;

        // P is inside when it lies on the same side of all three edges, tested with 2D cross
        // products in X-Z, and zero counts as inside.
        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }

    /// <summary>
    /// メッシュの法線が逆向きかどうかを判定します。
    /// </summary>
    private bool IsMeshFlipped(Mesh mesh)
    {
        Vector3[] normals = mesh.normals;
        if (normals.Length == 0)
            return false;

        // 全頂点の法線の平均を計算
        Vector3 averageNormal = Vector3.zero;
        foreach (var normal in normals)
        {
            averageNormal += normal;
        }

        // 平均法線がY軸の負方向（-Y）を指している場合、法線が逆向き
        return Vector3.Dot(averageNormal, Vector3.up) < 0;
    }

    /// <summary>
    /// メッシュの法線と頂点の順序を反転させます。
    /// </summary>
    private void FlipMeshNormals(Mesh mesh)
    {
        Vector3[] normals = mesh.normals;
        int[] triangles = mesh.triangles;

        // 各法線を反転
        for (int i = 0; i < normals.Length; i++)
        {
            normals[i] = -normals[i];
        }
        mesh.normals = normals;

        // 三角形の頂点順序を反転
        for (int i = 0; i < triangles.Length; i += 3)
        {
            // Swapping the first two indices of each triangle reverses its winding to match the
            // negated normals.
            int temp = triangles[i];
            triangles[i] = triangles[i + 1];
            triangles[i + 1] = temp;
        }
        mesh.triangles = triangles;
    }
}
