/*
 * Keeps two rows of buildings with random heights, one at each side edge of a plane, and scrolls
 * them toward -Z. Start fills both rows from initialSpawnDepth behind the plane's centre up to its
 * far edge, one building every spawnDistance units. Update moves each row on its own. A building
 * more than 10 units behind the camera is destroyed and replaced beyond the last building of its
 * row, so each row keeps its count and spacing.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingSpawner : MonoBehaviour
{
    public GameObject buildingPrefab; // 建物のプレハブ
    public Transform plane; // Planeの参照
    public float buildingMinHeight = 1f; // 建物の最小高さ
    public float buildingMaxHeight = 10f; // 建物の最大高さ
    public float moveSpeed = 5f; // 建物の移動速度
    public float initialSpawnDepth = 50f; // 初期生成範囲の深さ
    public float spawnDistance = 5f; // 建物の生成間隔距離

    private List<GameObject> buildingsLeft = new List<GameObject>(); // 左側生成された建物のリスト
    private List<GameObject> buildingsRight = new List<GameObject>(); // 右側生成された建物のリスト
    private float nextSpawnZLeft; // 次回生成時のZ座標（左側）
    private float nextSpawnZRight; // 次回生成時のZ座標（右側）
    private float cameraWidth; // カメラの横幅

    void Start()
    {
        // カメラサイズに基づいてフィールド範囲を計算
        cameraWidth = Camera.main.orthographicSize * Camera.main.aspect;

        // 初期生成位置を設定
        nextSpawnZLeft = plane.position.z - initialSpawnDepth;
        nextSpawnZRight = plane.position.z - initialSpawnDepth;

        // 初期生成
        float spawnStartZ = plane.position.z - initialSpawnDepth;
        // The factor 10 is the size of Unity's built-in plane mesh at scale 1. For a plane at z=0
        // with localScale.z=3 the end is 15, so with depth 50 and spacing 5 each row gets 13
        // buildings, at z -50 through 10.
        float spawnEndZ = plane.position.z + plane.localScale.z * 10 / 2;
        // spawnDistance must be positive, or this loop never ends.
        while (spawnStartZ < spawnEndZ)
        {
            SpawnBuildingOnBothSides(spawnStartZ);
            spawnStartZ += spawnDistance;
        }
    }

    void Update()
    {
        // The X positions are taken from the plane's current width on every frame: the left row at
        // minus half of it, the right row at plus half.
        UpdateBuildings(buildingsLeft, -plane.localScale.x * 10 / 2);
        UpdateBuildings(buildingsRight, plane.localScale.x * 10 / 2);
    }

    void UpdateBuildings(List<GameObject> buildings, float spawnX)
    {
        // The loop walks backwards, so RemoveAt(i) only shifts elements that have already been
        // visited. A replacement appended at the end is not moved until the next frame.
        for (int i = buildings.Count - 1; i >= 0; i--)
        {
            // Translate works in local space by default. SpawnBuilding uses identity rotation, so
            // this is world -Z.
            buildings[i].transform.Translate(Vector3.back * moveSpeed * Time.deltaTime);

            // カメラの手前に来たら消去して新しい建物を生成
            if (buildings[i].transform.position.z < Camera.main.transform.position.z - 10f)
            {
                // The replacement goes spawnDistance past the list's last element, which is the
                // newest building. It is added before the removal, and Add appends after index i,
                // so i still points at the old building.
                float spawnZ = buildings[buildings.Count - 1].transform.position.z + spawnDistance;
                SpawnBuilding(new Vector3(spawnX, 0, spawnZ), buildings);
                Destroy(buildings[i]);
                buildings.RemoveAt(i);
            }
        }
    }

    void SpawnBuildingOnBothSides(float z)
    {
        float fieldWidth = plane.localScale.x * 10 / 2; // フィールドの横幅の片側

        // 左側
        float spawnX = -fieldWidth;
        Vector3 spawnPositionLeft = new Vector3(spawnX, 0, z);
        SpawnBuilding(spawnPositionLeft, buildingsLeft);

        // 右側
        spawnX = fieldWidth;
        Vector3 spawnPositionRight = new Vector3(spawnX, 0, z);
        SpawnBuilding(spawnPositionRight, buildingsRight);
    }

    void SpawnBuilding(Vector3 spawnPosition, List<GameObject> buildings)
    {
        GameObject newBuilding = Instantiate(buildingPrefab, spawnPosition, Quaternion.identity);
        // Each building gets its own height, drawn between buildingMinHeight and
        // buildingMaxHeight.
        float height = Random.Range(buildingMinHeight, buildingMaxHeight);
        newBuilding.transform.localScale = new Vector3(newBuilding.transform.localScale.x, height, newBuilding.transform.localScale.z);
        // Y scale is set to the height and Y to half of it above the plane. For a mesh one unit
        // tall with a centred pivot, this puts the base on the plane.
        newBuilding.transform.position = new Vector3(newBuilding.transform.position.x, plane.position.y + height / 2, newBuilding.transform.position.z);
        buildings.Add(newBuilding);
    }
}
