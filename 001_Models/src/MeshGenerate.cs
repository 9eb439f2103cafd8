/*
 * At Start, builds a square pyramid with a one-unit base and a height of one and gives it to this
 * object's MeshFilter.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

public class MeshGenerate : MonoBehaviour
{
    void Start()
    {
        FourSidedPyramid();
    }

    void FourSidedPyramid()
    {
        // The base uses four vertices and each side has its own three, sixteen in all. Because of
        // this the sides do not share normals and shade flat.
        List<Vector3> vertices = new List<Vector3>()
        {
            new Vector3(0, 0, 0), // First side
            new Vector3(1,0,0),
            new Vector3(1,0,1),
            new Vector3(0,0,1),
            new Vector3(0,0,0), // Second side
            new Vector3(0.5f, 1, 0.5f),
            new Vector3(1,0,0),//Third side
            new Vector3(1,0,0),
            new Vector3(0.5f, 1, 0.5f),
            new Vector3(1,0,1),//Fourth side
            new Vector3(1,0,1),
            new Vector3(0.5f, 1, 0.5f),
            new Vector3(0,0,1), //fifth side
            new Vector3(0,0,1),
            new Vector3(0.5f, 1, 0.5f),
            new Vector3(0,0,0),
        };

        // The base triangles 3,0,1 and 3,1,2 split the square along the diagonal from (0,0,1) to
        // (1,0,0).
        List<int> triangles = new List<int>()
        {
            3, 0, 1,
            3, 1, 2,
            4, 5, 6, // side2
            7, 8, 9, // side3
            10, 11, 12, // side4
            13, 14, 15 // side5
        };

        var pyramidMesh = new Mesh();

        pyramidMesh.Clear();

        pyramidMesh.SetVertices(vertices);
        pyramidMesh.SetTriangles(triangles, 0);

        pyramidMesh.RecalculateNormals();

        GetComponent<MeshFilter>().mesh = pyramidMesh;
    }
}
