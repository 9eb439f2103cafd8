/*
 * Builds a hex tile map as children of this object, loads it from HexTileMapData assets or a JSON
 * progress file, and moves the 'Player'-tagged object onto a tile. Start picks the source:
 * progressData if it has tiles, otherwise the map asset, which SelectedMapData can replace from
 * Resources. LoadProgress then merges ProgressData.json into progressData and rebuilds from it
 * when it holds tiles. GenerateMap lays tiles out in offset columns. With SaveCurrentPositions and
 * the cached dictionaries, it rebuilds after a layout change and keeps each tile's position,
 * material and event state. SaveProgress and ResetProgress write progressData back to that file.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.IO;
using UnityEngine.SceneManagement;

namespace HexEditor
{
    public class HexTileManager : MonoBehaviour
    {
        /// <summary>
        /// GenerateMap instantiates this for each tile and stops with an error when it is
        /// unassigned; LoadMapFromScriptableObject builds tiles without it.
        /// </summary>
        public GameObject hexTilePrefab;
        public Vector3Int playerStartTileCoordinates;
        /// <summary>
        /// Setting this field directly skips the tile repositioning that the PlaneHeight property
        /// does.
        /// </summary>
        public float _planeHeight;
        public HexTileMapData mapData;
        /// <summary>
        /// LoadMapDataFromFile also overwrites this object from the JSON file, so after
        /// LoadProgress finds the file it holds whatever was last saved.
        /// </summary>
        public HexTileMapData progressData;
        public FirstMapIn firstMapIn;
        public SelectedMapData selectedMapData;
        /// <summary>
        /// Snapshot of the layout fields taken at Start or at the last rebuild; CheckMapChanges
        /// compares the current values against these to detect edits.
        /// </summary>
        private float previousTileSize;
        private int previousMapWidth;
        private int previousMapHeight;
        private float previousPlaneHeight;
        private float previousDisplayScale;
        private float previousYScale;
        /// <summary>
        /// GenerateMapWithRandomEvents hands this to every active HexTile in the scene.
        /// </summary>
        public EventProbabilityManager eventProbabilityManager;

        public float PlaneHeight
        {
            get { return _planeHeight; }
            set
            {
                // Because of the epsilon test, assigning the same height does nothing, so repeated
                // assignments don't reposition every tile.
                if (Mathf.Abs(_planeHeight - value) > Mathf.Epsilon)
                {
                    _planeHeight = value;
                    UpdateAllTilePositions();
                }
            }
        }
        /// <summary>
        /// The layout settings are snapshotted before any load. Outside the Typing scene, LoadProgress
        /// runs last, so a non-empty saved file replaces the map built here and moves the player
        /// again.
        /// </summary>
        private void Start()
        {
            previousTileSize = tileSize;
            previousMapWidth = mapWidth;
            previousMapHeight = mapHeight;
            previousPlaneHeight = _planeHeight;
            previousDisplayScale = displayScale;
            previousYScale = yScale;

            // タイピングシーンの場合は読み込まない
            if (SceneManager.GetActiveScene().name == "Typing")
            {
                Debug.Log("タイピングシーンなのでMAPは読まない");
                return;
            }
            // Decide which data to load
            else if (progressData != null && progressData.hexTileDataList.Count > 0)
            {
                Debug.Log("Loading map from progressData.");
                LoadMapFromScriptableObject(progressData);
            }
            else if (firstMapIn.isFirstMapIn || mapData != null)
            {
                // Load the specific map data file specified in SelectedMapData
                if (selectedMapData != null && !string.IsNullOrEmpty(selectedMapData.selectedMapDataName))
                {
                    // A non-empty selected name replaces the assigned mapData; if no asset with
                    // that name exists under Resources/MapData, mapData becomes null and the error
                    // below is logged.
                    mapData = Resources.Load<HexTileMapData>("MapData/" + selectedMapData.selectedMapDataName);
                }

                if (mapData != null)
                {
                    Debug.Log("Loading map from mapData.");
                    LoadMapFromScriptableObject(mapData);
                    // For a map asset, LoadMapFromScriptableObject has already placed the player
                    // at initialTileCoordinates, so this places it there again with the same
                    // layout values.
                    PlacePlayerAtStart(mapData.initialTileCoordinates); // Use initialTileCoordinates for initial placement
                }
                else
                {
                    Debug.LogError("Map data not found in Resources/MapData.");
                }
            }

            // Load progress after initial map generation
            LoadProgress();
        }

        /// <summary>
        /// Works on every active HexTile found by FindObjectsOfType, not only on children of this
        /// object.
        /// </summary>
        public void GenerateMapWithRandomEvents()
        {
            HexTile[] tiles = FindObjectsOfType<HexTile>();
            foreach (HexTile tile in tiles)
            {
                tile.InitializeRandomEvent(eventProbabilityManager);
            }
        }

        /// <summary>
        /// If any layout field differs from its snapshot (floats by more than Mathf.Epsilon), the
        /// map is rebuilt once. Refreshing the snapshot afterward stops the next call from
        /// rebuilding again for the same edit.
        /// </summary>
        private void CheckMapChanges()
        {
            if (Mathf.Abs(previousTileSize - tileSize) > Mathf.Epsilon ||
                previousMapWidth != mapWidth ||
                previousMapHeight != mapHeight ||
                Mathf.Abs(previousPlaneHeight - _planeHeight) > Mathf.Epsilon ||
                Mathf.Abs(previousDisplayScale - displayScale) > Mathf.Epsilon ||
                Mathf.Abs(previousYScale - yScale) > Mathf.Epsilon)
            {
                // Capturing must come first, because GenerateMap destroys the current children and
                // rebuilds only from the captured state.
                SaveCurrentPositions();
                GenerateMap(false); // Not initial generation

                previousTileSize = tileSize;
                previousMapWidth = mapWidth;
                previousMapHeight = mapHeight;
                previousPlaneHeight = _planeHeight;
                previousDisplayScale = displayScale;
                previousYScale = yScale;
            }
        }

        /// <summary>
        /// Records per-tile state keyed by TileCoordinates, from direct children only; if two
        /// children share coordinates, the later child's values win. A missing material is stored
        /// as an empty name, and CreateHexTile then leaves the prefab's material in place.
        /// </summary>
        private void SaveCurrentPositions()
        {
            previousTilePositions.Clear();
            previousTileMaterials.Clear();
            previousTileEvents.Clear();
            previousTileUseRandomEvents.Clear();
            previousTileEventListNames.Clear();
            previousTileIsEventCompleted.Clear();
            existingTileCoordinates.Clear();

            for (int i = 0; i < transform.childCount; i++)
            {
                HexTile tile = transform.GetChild(i).GetComponent<HexTile>();
                if (tile != null)
                {
                    previousTilePositions[tile.TileCoordinates] = tile.transform.position;
                    previousTileMaterials[tile.TileCoordinates] = tile.material != null ? tile.material.name : "";
                    previousTileEvents[tile.TileCoordinates] = tile.eventObject;
                    previousTileUseRandomEvents[tile.TileCoordinates] = tile.useRandomEvent;
                    previousTileEventListNames[tile.TileCoordinates] = tile.eventListName;
                    previousTileIsEventCompleted[tile.TileCoordinates] = tile.isEventCompleted;
                    existingTileCoordinates.Add(tile.TileCoordinates);
                }
            }
        }

        /// <summary>
        /// With initialGeneration true, the caches are cleared and every coordinate in the mapWidth
        /// by mapHeight rectangle gets a tile. With false, only coordinates recorded by
        /// SaveCurrentPositions are rebuilt, so enlarging the map adds no tiles and shrinking it
        /// keeps tiles outside the new rectangle.
        /// </summary>
        public void GenerateMap(bool initialGeneration)
        {
            if (hexTilePrefab == null)
            {
                Debug.LogError("Reload and load the map.");
                return;
            }
            if (initialGeneration)
            {
                previousTilePositions.Clear();
                previousTileMaterials.Clear();
                previousTileEvents.Clear();
                previousTileUseRandomEvents.Clear();
                previousTileEventListNames.Clear();
                previousTileIsEventCompleted.Clear();
                existingTileCoordinates.Clear();
            }

            // Destroy all existing tiles
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                if (Application.isPlaying)
                {
                    Destroy(transform.GetChild(i).gameObject);
                }
                else
                {
                    DestroyImmediate(transform.GetChild(i).gameObject);
                }
            }

            // Columns are 1.5 tile sizes apart and rows √3 tile sizes apart, and odd columns shift
            // half a row. For tileSize 1 and coordinates (3,0,2): x = 3 × 1.5 = 4.5 and z = 2 ×
            // 1.732 + 0.866 ≈ 4.33.
            float offsetX = tileSize * 1.5f;
            float offsetZ = Mathf.Sqrt(3) * tileSize;

            HashSet<Vector3Int> tilesToGenerate = new HashSet<Vector3Int>();
            for (int x = 0; x < mapWidth; x++)
            {
                for (int y = 0; y < mapHeight; y++)
                {
                    // The map's second index goes into the z component; y stays 0 for generated
                    // tiles.
                    Vector3Int tileCoords = new Vector3Int(x, 0, y);
                    tilesToGenerate.Add(tileCoords);
                }
            }

            // Include existing tiles that are outside the new radius
            foreach (Vector3Int coords in existingTileCoordinates)
            {
                if (!tilesToGenerate.Contains(coords))
                {
                    tilesToGenerate.Add(coords);
                }
            }

            foreach (Vector3Int tileCoords in tilesToGenerate)
            {
                if (initialGeneration || existingTileCoordinates.Contains(tileCoords))
                {
                    Vector3 position;
                    // A cached world position is used when one exists; only coordinates without
                    // one get the computed grid position at _planeHeight.
                    if (!previousTilePositions.TryGetValue(tileCoords, out position))
                    {
                        // For a negative odd column, x % 2 is -1 in C#, so that column is still
                        // shifted.
                        position = new Vector3(tileCoords.x * offsetX, _planeHeight, tileCoords.z * offsetZ + ((tileCoords.x % 2 == 0) ? 0 : (offsetZ / 2)));
                    }
                    CreateHexTile(tileCoords, position, initialGeneration);
                }
            }

            UpdateAllTilePassableStates();
        }

        /// <summary>
        /// Instantiates the prefab as a child and copies the layout values onto it. On a rebuild it
        /// also restores the cached material, event object, random-event flag, event list name and
        /// completion flag for these coordinates. UpdateMesh and UpdatePosition run last, so the
        /// tile reflects the values just set.
        /// </summary>
        private void CreateHexTile(Vector3Int tileCoords, Vector3 position, bool initialGeneration)
        {
            GameObject hexTileObj = Instantiate(hexTilePrefab, position, Quaternion.identity, transform);
            HexTile hexTile = hexTileObj.GetComponent<HexTile>();

            hexTile.size = tileSize;
            hexTile.displayScale = displayScale;
            hexTile.TileCoordinates = tileCoords;
            hexTile.planeHeight = _planeHeight;
            hexTile.yScale = yScale;

            if (!initialGeneration)
            {
                // マテリアルを設定する前に必ずマテリアルハンドラーを適用する
                if (previousTileMaterials.ContainsKey(tileCoords))
                {
                    string materialName = previousTileMaterials[tileCoords];
                    if (!string.IsNullOrEmpty(materialName))
                    {
                        // Materials are resolved by name under Resources/Materials; a name that
                        // can't be found is replaced with a new material on the Standard shader.
                        hexTile.material = Resources.Load<Material>("Materials/" + materialName);
                        if (hexTile.material == null)
                        {
                            Debug.LogWarning($"Material '{materialName}' not found in Resources/Materials. Using default material.");
                            hexTile.material = new Material(Shader.Find("Standard"));
                        }
                    }
                }
                if (previousTileEvents.ContainsKey(tileCoords))
                {
                    GameObject eventObj = previousTileEvents[tileCoords];
                    // A null cached event object leaves whatever event object the prefab carries.
                    if (eventObj != null)
                    {
                        hexTile.eventObject = eventObj;
                    }
                }
                if (previousTileUseRandomEvents.ContainsKey(tileCoords))
                {
                    hexTile.useRandomEvent = previousTileUseRandomEvents[tileCoords];
                }
                if (previousTileEventListNames.ContainsKey(tileCoords))
                {
                    hexTile.eventListName = previousTileEventListNames[tileCoords];
                }
                if (previousTileIsEventCompleted.ContainsKey(tileCoords))
                {
                    hexTile.isEventCompleted = previousTileIsEventCompleted[tileCoords];
                }
            }

            hexTile.UpdateMesh();
            hexTile.UpdatePosition();
            hexTile.terrainType = hexTile.TerrainType; // プロパティの値をインスペクターに表示可
        }
        /// <summary>
        /// Uses the same column layout as GenerateMap, but the height is planeHeight plus the
        /// tile's y index times yScale. For size 1, planeHeight 0, yScale 0.5 and (2,1,3): x = 3, y
        /// = 0.5, z = 3 × 1.732 ≈ 5.20, with no half-row shift because the column is even.
        /// </summary>
        public static Vector3 TileToViewCoordinates(Vector3Int tileCoords, float size, float planeHeight, float yScale)
        {
            float offsetX = size * 1.5f;
            float offsetZ = Mathf.Sqrt(3) * size;
            float worldX = tileCoords.x * offsetX;
            float worldY = planeHeight + (tileCoords.y * yScale);
            float worldZ = tileCoords.z * offsetZ + ((tileCoords.x % 2 == 0) ? 0 : (offsetZ / 2));
            return new Vector3(worldX, worldY, worldZ);
        }

        /// <summary>
        /// Called by the PlaneHeight setter; pushes the current plane height and yScale onto every
        /// HexTile child and lets each tile recompute its position.
        /// </summary>
        private void UpdateAllTilePositions()
        {
            foreach (Transform child in transform)
            {
                HexTile hexTile = child.GetComponent<HexTile>();
                if (hexTile != null)
                {
                    hexTile.planeHeight = _planeHeight;
                    hexTile.yScale = yScale;
                    hexTile.UpdatePosition();
                }
            }
        }

        /// <summary>
        /// Runs once at the end of each full build or load, over every HexTile child.
        /// </summary>
        private void UpdateAllTilePassableStates()
        {
            foreach (Transform child in transform)
            {
                HexTile hexTile = child.GetComponent<HexTile>();
                if (hexTile != null)
                {
                    hexTile.UpdatePassableState(); // Update passable state of hex tiles
                }
            }
        }
        public void SaveMapToScriptableObject(HexTileMapData mapData)
        {
        }

        /// <summary>
        /// The parameter mapData shadows the field of the same name. Layout fields are copied first
        /// because PlacePlayerAtStart, at the end, computes the player position from them.
        /// </summary>
        public void LoadMapFromScriptableObject(HexTileMapData mapData)
        {
            mapWidth = mapData.mapWidth;
            mapHeight = mapData.mapHeight;
            tileSize = mapData.tileSize;
            // Going through the property repositions the old tiles, about to be destroyed, when
            // the height changes.
            PlaneHeight = mapData.planeHeight;
            displayScale = mapData.displayScale;
            yScale = mapData.yScale;

            // Destroy all existing tiles
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Transform child = transform.GetChild(i);
                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    DestroyImmediate(child.gameObject);
                }
            }

            foreach (HexTileData tileData in mapData.hexTileDataList)
            {
                // Tiles are built as bare GameObjects with an added HexTile rather than from
                // hexTilePrefab, so anything only the prefab provides is absent on loaded tiles.
                GameObject hexTileObj = new GameObject("HexTile");
                hexTileObj.transform.parent = transform;
                HexTile hexTile = hexTileObj.AddComponent<HexTile>();
                hexTile.transform.position = tileData.position;
                hexTile.size = tileData.size;

                // 名前でマテリアルをロードする
                if (!string.IsNullOrEmpty(tileData.materialName))
                {
                    hexTile.material = Resources.Load<Material>("Materials/" + tileData.materialName);
                    if (hexTile.material == null)
                    {
                        Debug.LogWarning($"Material '{tileData.materialName}' not found in Resources/Materials. Using default material.");
                        hexTile.material = new Material(Shader.Find("Standard"));
                    }
                }
                else if (!string.IsNullOrEmpty(tileData.materialPath))
                {
                    // materialPathはランタイムでは使用できないことを処理する
                    Debug.LogWarning("Cannot load material using materialPath at runtime. Using default material.");
                    hexTile.material = new Material(Shader.Find("Standard"));
                }
                else
                {
                    hexTile.material = new Material(Shader.Find("Standard"));
                }

                hexTile.isNotPassable = tileData.isNotPassable;
                hexTile.displayScale = tileData.displayScale;
                hexTile.TileCoordinates = tileData.tileCoordinates;
                hexTile.planeHeight = tileData.planeHeight;
                // yScale comes from the map's value copied above, not from the tile entry.
                hexTile.yScale = yScale;
                hexTile.useRandomEvent = tileData.useRandomEvent;
                hexTile.eventListName = tileData.eventListName;
                hexTile.isEventCompleted = tileData.isEventCompleted;

                // 名前でプレハブまたはイベントオブジェクトをロードする
                if (!tileData.useRandomEvent && !string.IsNullOrEmpty(tileData.eventObjectName))
                {
                    GameObject eventObject = GameObject.Find(tileData.eventObjectName);
                    if (eventObject != null)
                    {
                        hexTile.eventObject = eventObject;
                        Debug.LogWarning($"Event object '{tileData.eventObjectName}' loaded using GameObject.Find. Ensure it exists in the scene.");
                    }
                    else
                    {
                        Debug.LogWarning($"Event object '{tileData.eventObjectName}' not found in the scene.");
                    }
                }

                hexTile.UpdateMesh();
                hexTile.UpdatePosition();
                hexTile.terrainType = hexTile.TerrainType; // プロパティの値をインスペクターに表示可
            }

            UpdateAllTilePassableStates(); // Ensure passable states are updated
            // Progress data puts the player back on its saved current tile.
            PlacePlayerAtStart(mapData == progressData ? mapData.currentTileCoordinates : mapData.initialTileCoordinates);
            Debug.Log("Map loaded from ScriptableObject.");
        }

        /// <summary>
        /// Uses the manager's current tileSize, plane height and yScale, so it must run after those
        /// are set for the map. If no 'Player'-tagged object exists, it only logs an error.
        /// </summary>
        private void PlacePlayerAtStart(Vector3Int startTileCoordinates)
        {
            GameObject player = GameObject.FindWithTag("Player");

            if (player != null)
            {
                Vector3 playerPosition = TileToViewCoordinates(startTileCoordinates, tileSize, _planeHeight, yScale);
                player.transform.position = playerPosition;
            }
            else
            {
                Debug.LogError("Player object not found. Make sure the player has the 'Player' tag.");
            }
        }

        /// <summary>
        /// Copies the layout and the given player coordinates into the progressData asset, rebuilds
        /// its tile list from scene tiles, then writes it to ProgressData.json under the persistent
        /// data path.
        /// </summary>
        public void SaveProgress(Vector3Int currentTileCoordinates)
        {
            if (progressData == null)
            {
                Debug.LogError("ProgressData is not assigned.");
                return;
            }

            progressData.mapWidth = mapWidth;
            progressData.mapHeight = mapHeight;
            progressData.tileSize = tileSize;
            progressData.planeHeight = _planeHeight;
            progressData.displayScale = displayScale;
            progressData.yScale = yScale;
            progressData.currentTileCoordinates = currentTileCoordinates;

            progressData.hexTileDataList.Clear();
            // FindObjectsOfType collects active HexTiles anywhere in the scene, not only children
            // of this object.
            foreach (HexTile hexTile in FindObjectsOfType<HexTile>())
            {
                // Random-event tiles are saved as fixed tiles with an empty list, so on reload
                // only an event object named in eventObjectName is restored, by scene lookup.
                HexTileData tileData = new HexTileData
                {
                    position = hexTile.transform.position,
                    size = hexTile.size,
                    materialName = hexTile.material != null ? hexTile.material.name : "",
                    isNotPassable = hexTile.isNotPassable,
                    displayScale = hexTile.displayScale,
                    tileCoordinates = hexTile.TileCoordinates,
                    planeHeight = hexTile.planeHeight,
                    eventObjectName = hexTile.eventObject != null ? hexTile.eventObject.name : null,
                    useRandomEvent = false, // ランダムイベントのフラグをfalseに固定して保存
                    eventListName = "", // イベントリストをクリア
                    isEventCompleted = hexTile.isEventCompleted
                };
                progressData.hexTileDataList.Add(tileData);
            }

            SaveMapDataToFile(progressData, "SavedMaps/ProgressData.json");
            Debug.Log("Progress saved to file.");
        }

        /// <summary>
        /// Rebuilds only when the file exists and holds at least one tile. A missing file gives
        /// null, and an empty list, such as the one ResetProgress writes, only logs.
        /// </summary>
        public void LoadProgress()
        {
            if (progressData == null)
            {
                Debug.LogError("ProgressData is not assigned.");
                return;
            }

            HexTileMapData loadedProgressData = LoadMapDataFromFile("SavedMaps/ProgressData.json");
            if (loadedProgressData != null && loadedProgressData.hexTileDataList.Count > 0)
            {
                Debug.Log("Loading map from progressData.");
                LoadMapFromScriptableObject(loadedProgressData);
            }
            else
            {
                Debug.Log("No progress data found or progress data is empty.");
            }
        }

        /// <summary>
        /// Zeroes the layout, empties the tile list, then saves. Because Start and LoadProgress
        /// both skip empty progress, the next Start goes to the map asset branch.
        /// </summary>
        public void ResetProgress()
        {
            if (progressData == null)
            {
                Debug.LogError("ProgressData is not assigned.");
                return;
            }

            // Clear the existing progress data
            progressData.mapWidth = 0;
            progressData.mapHeight = 0;
            progressData.tileSize = 0;
            progressData.planeHeight = 0;
            progressData.displayScale = 0;
            progressData.yScale = 0;
            progressData.currentTileCoordinates = new Vector3Int();
            progressData.hexTileDataList.Clear();

            // Save the cleared progress data to file
            SaveMapDataToFile(progressData, "SavedMaps/ProgressData.json");

            Debug.Log("Progress data reset.");
        }

        /// <summary>
        /// Creates the directory if needed, then writes pretty-printed JSON that replaces any
        /// earlier file at the path.
        /// </summary>
        private void SaveMapDataToFile(HexTileMapData mapData, string filePath)
        {
            string json = JsonUtility.ToJson(mapData, true);
            string fullPath = Path.Combine(Application.persistentDataPath, filePath);

            string directory = Path.GetDirectoryName(fullPath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(fullPath, json);
            Debug.Log($"Map data saved to {fullPath}");
        }

        /// <summary>
        /// Whatever path is given, the JSON is merged into progressData with FromJsonOverwrite and
        /// that same object is returned, so fields missing from the file keep their current values.
        /// </summary>
        private HexTileMapData LoadMapDataFromFile(string filePath)
        {
            string fullPath = Path.Combine(Application.persistentDataPath, filePath);
            if (File.Exists(fullPath))
            {
                string json = File.ReadAllText(fullPath);
                JsonUtility.FromJsonOverwrite(json, progressData);
                return progressData;
            }
            else
            {
                Debug.LogWarning($"Map data file not found at {fullPath}");
                return null;
            }
        }

        // Track the positions, materials, and events of tiles
        private Dictionary<Vector3Int, Vector3> previousTilePositions = new Dictionary<Vector3Int, Vector3>();
        private Dictionary<Vector3Int, string> previousTileMaterials = new Dictionary<Vector3Int, string>();
        private Dictionary<Vector3Int, GameObject> previousTileEvents = new Dictionary<Vector3Int, GameObject>();
        private Dictionary<Vector3Int, bool> previousTileUseRandomEvents = new Dictionary<Vector3Int, bool>();
        private Dictionary<Vector3Int, string> previousTileEventListNames = new Dictionary<Vector3Int, string>();
        private Dictionary<Vector3Int, bool> previousTileIsEventCompleted = new Dictionary<Vector3Int, bool>();
        /// <summary>
        /// Coordinates present at the last capture; a non-initial GenerateMap recreates only these
        /// tiles.
        /// </summary>
        private HashSet<Vector3Int> existingTileCoordinates = new HashSet<Vector3Int>();
        /// <summary>
        /// Defaults for a new component; LoadMapFromScriptableObject overwrites them from the map
        /// asset.
        /// </summary>
        public int mapWidth = 3;
        public int mapHeight = 5;
        public float tileSize = 1f;
        public float displayScale = 1f;
        public float yScale = 1f;
    }
}
