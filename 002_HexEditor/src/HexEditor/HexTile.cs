/*
 * Builds and maintains one hexagonal map tile. It generates a flat hex mesh for rendering, 5%
 * larger when highlighted, and an unscaled one for its collider, places the tile from its integer
 * coordinates through HexTileManager, and shows the attached event's sprite and text on child
 * objects. Awake builds the mesh and position. Start then optionally draws a random event from
 * EventProbabilityManager, binds the IHexTileEvent handler and creates the sprite and text
 * holders, in that order because the holders read the event. Passability depends on sibling tiles
 * under the same parent, matched by x/z, so ending an event re-evaluates the tile and then its
 * neighbours.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using System.Collections.Generic;

namespace HexEditor
{
    [System.Serializable]
    public class HexTile : MonoBehaviour
    {
        /// <summary>
        /// Hex radius in world units; drives mesh corners, collider, grid placement and the
        /// sprite's fitted size.
        /// </summary>
        public float size = 1f;
        public float displayScale = 1f; // 表示用のスケール
        public Material material;

        /// <summary>
        /// Null means the tile has no event, no sprite, no label, and counts as passable; otherwise
        /// the object needs a component implementing IHexTileEvent.
        /// </summary>
        public GameObject eventObject; // スクリプトから設定
        /// <summary>
        /// Looked up in EventProbabilityManager only when useRandomEvent is set; an empty name
        /// leaves eventObject as serialized.
        /// </summary>
        public string eventListName = ""; // テキスト入力

        /// <summary>
        /// Taken from eventObject; while null, TriggerEvent and EndEvent do nothing and the label
        /// stays hidden.
        /// </summary>
        private IHexTileEvent eventHandler;

        /// <summary>
        /// World Y forced onto tiles whose coordinate y is 0, in Awake, UpdatePosition and every
        /// mesh rebuild.
        /// </summary>
        public float planeHeight = 0.3f; // 平面の高さ
        public float yScale = 1f; // Y軸のスケール

        public bool isNotPassable; // 通行不可フラグ
        public bool highlight = false; // ハイライトフラグ

        [SerializeField]
        private Vector3Int tileCoordinates;

        [ReadOnly]
        [SerializeField]
        public string terrainType;  // 地形タイプを保存するフィールド

        public bool useRandomEvent = false; // ランダムイベントを使用するかどうか

        private GameObject spriteHolder;
        private GameObject tmpHolder;
        private TextMeshPro tmpComponent;

        /// <summary>
        /// EndEvent sets this; once true the tile counts as passable and its sprite is drawn at 30%
        /// opacity.
        /// </summary>
        public bool isEventCompleted = false; // イベント完了フラグ

        private HexTileManager hexTileManager;

        private MeshRenderer meshRenderer;
        private MeshFilter meshFilter;
        private MeshCollider meshCollider;
        /// <summary>
        /// Kept so each rebuild destroys the previous mesh instances instead of creating new ones
        /// on top.
        /// </summary>
        private Mesh mesh; // 作り直すときに破棄するメッシュ
        private Mesh colliderMesh;
        private Material defaultMaterial; // マテリアル未設定時に使い回す

        private void Start()
        {
            hexTileManager = FindObjectOfType<HexTileManager>();

            // Runs before the handler is bound so the handler, sprite and label all reflect the
            // drawn object; with no manager in the scene the serialized eventObject is kept.
            if (useRandomEvent)
            {
                var eventProbabilityManager = FindObjectOfType<EventProbabilityManager>();
                if (eventProbabilityManager != null)
                {
                    InitializeRandomEvent(eventProbabilityManager);
                }
            }

            // InitializeRandomEvent has already bound the handler and sprite; repeating it reuses
            // the existing holder because of the null checks below.
            InitializeEventHandler();
            InitializeSpriteHolder();
            InitializeTMPHolder();
            // Evaluated last because it depends on eventObject, which the random draw may have
            // replaced.
            UpdatePassableState();
        }

        /// <summary>
        /// When eventObject is null, eventHandler keeps whatever value it already had.
        /// </summary>
        private void InitializeEventHandler()
        {
            if (eventObject != null)
            {
                eventHandler = eventObject.GetComponent<IHexTileEvent>();
                if (eventHandler == null)
                {
                    Debug.LogError("Event object does not have a component that implements IHexTileEvent.");
                }
            }
        }

        private void InitializeSpriteHolder()
        {
            // スプライトオブジェクトとSpriteRendererを初期化
            if (spriteHolder == null)
            {
                spriteHolder = new GameObject("SpriteHolder");
                spriteHolder.transform.parent = transform;
                spriteHolder.transform.localPosition = Vector3.up * 0.05f; // 少し上に配置
                spriteHolder.transform.localRotation = Quaternion.Euler(90f, 0f, 0f); // y軸が直線
                spriteHolder.AddComponent<SpriteRenderer>();
            }
            UpdateSprite();
            AdjustSpriteSize();
        }

        private void InitializeTMPHolder()
        {
            // TextMeshProオブジェクトとTextMeshProコンポーネントを初期化
            if (tmpHolder == null)
            {
                tmpHolder = new GameObject("TMPHolder");
                tmpHolder.transform.parent = transform;
                tmpHolder.transform.localRotation = Quaternion.Euler(90f, 0f, 0f); // y軸が直線
                // tmpComponent is assigned only here, so UpdateTMP needs this method to have run
                // first.
                tmpComponent = tmpHolder.AddComponent<TextMeshPro>();
                tmpComponent.alignment = TextAlignmentOptions.Center; // 文字の中央寄せ
                tmpComponent.fontSize = 5f; // フォントサイズを適切に設定
            }

            // テキストの位置とサイズを調整
            var rectTransform = tmpHolder.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                rectTransform.anchoredPosition3D = new Vector3(1.4f, 0.1f, 0); // 位置を調整
                rectTransform.sizeDelta = new Vector2(1, 0.6f); // サイズを調整
            }
            // Position and size are reapplied on every call, then the label text is refreshed from
            // the handler.
            UpdateTMP();
        }

        /// <summary>
        /// Shows the handler's EventText only when a handler exists and the text is non-empty;
        /// otherwise it clears and disables the label so no empty text renders.
        /// </summary>
        private void UpdateTMP()
        {
            if (eventHandler != null)
            {
                // IHexTileEventのEventTextプロパティを使用
                string newText = eventHandler.EventText;
                if (!string.IsNullOrEmpty(newText))
                {
                    tmpComponent.text = newText;
                    tmpComponent.enabled = true;
                }
                else
                {
                    tmpComponent.text = "";
                    tmpComponent.enabled = false;
                }
            }
            else
            {
                tmpComponent.text = "";
                tmpComponent.enabled = false;
            }
        }

        /// <summary>
        /// Scales each axis separately so the sprite bounds match size × displayScale: with size 1,
        /// displayScale 1 and a 2×1 sprite, the scale becomes (0.5, 1, 1), so aspect ratio is not
        /// kept.
        /// </summary>
        private void AdjustSpriteSize()
        {
            // スプライトのスケールをタイルに収まるように調整
            var spriteRenderer = spriteHolder.GetComponent<SpriteRenderer>();
            if (spriteRenderer.sprite != null)
            {
                float spriteWidth = spriteRenderer.sprite.bounds.size.x;
                float spriteHeight = spriteRenderer.sprite.bounds.size.y;

                float targetSize = size * displayScale;
                float scaleX = targetSize / spriteWidth;
                float scaleY = targetSize / spriteHeight;

                spriteHolder.transform.localScale = new Vector3(scaleX, scaleY, 1f);
            }
            else
            {
                spriteHolder.transform.localScale = Vector3.one;
            }
        }

        // リストからランダムにイベントを設定
        public void InitializeRandomEvent(EventProbabilityManager eventProbabilityManager)
        {
            if (!string.IsNullOrEmpty(eventListName))
            {
                eventObject = eventProbabilityManager.GetRandomEventObject(eventListName);
                Debug.Log("Random event object set from list: " + eventListName);
            }
            InitializeEventHandler();
            InitializeSpriteHolder();
        }

        // イベントのスプライトを更新（完了時は半透明）
        private void UpdateSprite()
        {
            var spriteRenderer = spriteHolder.GetComponent<SpriteRenderer>();
            if (eventObject != null)
            {
                var tileEvent = eventObject.GetComponent<IHexTileEvent>();
                if (tileEvent != null)
                {
                    spriteRenderer.sprite = tileEvent.eventSprite;
                    spriteRenderer.enabled = true;

                    Color color = spriteRenderer.color;
                    color.a = isEventCompleted ? 0.3f : 1f;
                    spriteRenderer.color = color;
                }
                else
                {
                    spriteRenderer.sprite = null;
                    spriteRenderer.enabled = false;
                }
            }
            else
            {
                spriteRenderer.sprite = null;
                spriteRenderer.enabled = false;
            }
        }

        //アクセサ
        public Vector3Int TileCoordinates
        {
            get => tileCoordinates;
            // Setting coordinates moves the tile at once, but does not rebuild the mesh or
            // re-check passability.
            set
            {
                tileCoordinates = value;
                UpdatePosition();
            }
        }

        public string TerrainType
        {
            get
            {
                // Falls back to "Default" when no material is assigned.
                return material != null ? material.name : "Default";
            }
        }

        //初期化メソッド
        private void Awake()
        {
            SetInitialHeight();
            CreateHexagonMesh();
            UpdatePosition();
            terrainType = TerrainType;
        }

        /// <summary>
        /// Runs in the editor on inspector changes; the mesh is rebuilt here and again inside
        /// UpdatePassableState.
        /// </summary>
        private void OnValidate()
        {
            terrainType = TerrainType;

            //これがないとEditorでタイルを動かしたときに位置がずれることがある。相対的な位置のずれ？
            UpdatePosition();

            ScheduleMeshUpdate();
            UpdatePassableState();
        }

        private void SetInitialHeight()
        {
            // Only layer-0 tiles are lifted to planeHeight.
            if (tileCoordinates.y == 0)
            {
                transform.position = new Vector3(transform.position.x, planeHeight, transform.position.z);
            }
        }

        /// <summary>
        /// Rebuilds synchronously.
        /// </summary>
        void ScheduleMeshUpdate()
        {
            UpdateMesh();
        }

        private void DelayedUpdateMesh()
        {
            UpdateMesh();
        }

        public void UpdateMesh()
        {
            CreateHexagonMesh();
        }

        /// <summary>
        /// Converts grid coordinates to world space through HexTileManager.TileToViewCoordinates;
        /// layer-0 tiles then take planeHeight whatever Y the conversion returned.
        /// </summary>
        public void UpdatePosition()
        {
            Vector3 newPosition = HexTileManager.TileToViewCoordinates(tileCoordinates, size, planeHeight, yScale);

            if (tileCoordinates.y == 0)
            {
                newPosition.y = planeHeight;
            }

            transform.position = newPosition;
        }

        /// <summary>
        /// Only the rendered mesh grows while highlighted; the collider keeps the base size.
        /// </summary>
        public void HighlightTile(bool enable)
        {
            highlight = enable;
            UpdateMesh();
        }

        //メッシュ作成
        void CreateHexagonMesh()
        {
            // Unity's overloaded equality makes this true for a destroyed component, so a rebuild
            // on a destroyed tile returns early.
            if (this == null || gameObject == null)
                return;


            // Missing MeshFilter, MeshRenderer and MeshCollider are added, so the tile works on a
            // bare GameObject.
            meshFilter = GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }

            meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer == null)
            {
                meshRenderer = gameObject.AddComponent<MeshRenderer>();
            }

            meshCollider = GetComponent<MeshCollider>();
            if (meshCollider == null)
            {
                meshCollider = gameObject.AddComponent<MeshCollider>();
            }

            CreateHexagonMeshInPlayMode();
        }

        private void CreateHexagonMeshInPlayMode()
        {
            if (material != null)
            {
                meshRenderer.material = material; // マテリアルを設定
            }
            else
            {
                // With no material set, one Standard-shader material is created and reused.
                if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("Standard"));
                meshRenderer.material = defaultMaterial; // デフォルトマテリアルを設定
            }

            // Example: size 1 and displayScale 1 give a visual radius of 1.05 when highlighted and
            // 1 otherwise, while the collider stays at radius 1.
            float currentScale = highlight ? displayScale * 1.05f : displayScale;

            // 前回作ったメッシュを破棄（エディタではDestroyImmediate）
            if (mesh != null) { if (Application.isPlaying) Destroy(mesh); else DestroyImmediate(mesh); }
            if (colliderMesh != null) { if (Application.isPlaying) Destroy(colliderMesh); else DestroyImmediate(colliderMesh); }

            // メッシュを作成
            mesh = GenerateHexagonMesh(size * currentScale);
            meshFilter.mesh = mesh;

            // Colliderを作成
            colliderMesh = GenerateHexagonMesh(size); // Colliderは元のタイルのサイズ
            meshCollider.sharedMesh = colliderMesh;
            // Re-pins layer-0 tiles to planeHeight after every rebuild and keeps the current Y for
            // other layers.
            transform.position = new Vector3(transform.position.x, tileCoordinates.y == 0 ? planeHeight : transform.position.y, transform.position.z);
        }

        // 今の関数だとLocal座標系
        private Mesh GenerateHexagonMesh(float radius)
        {
            Mesh mesh = new Mesh();
            Vector3[] vertices = new Vector3[7];
            vertices[0] = Vector3.zero;

            for (int i = 0; i < 6; i++)
            {
                float angle_deg = 60 * i;
                float angle_rad = Mathf.Deg2Rad * angle_deg;
                vertices[i + 1] = new Vector3(Mathf.Cos(angle_rad) * radius, 0, Mathf.Sin(angle_rad) * radius);
            }

            int[] triangles = new int[6 * 3];
            for (int i = 0; i < 6; i++)
            {
                triangles[i * 3] = 0;
                triangles[i * 3 + 1] = i == 5 ? 1 : i + 2;
                triangles[i * 3 + 2] = i + 1;
            }

            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// Same six corners without the centre; OnDrawGizmos uses them for the outline.
        /// </summary>
        public Vector3[] GenerateHexagonVertices(float radius)
        {
            Vector3[] vertices = new Vector3[6];

            for (int i = 0; i < 6; i++)
            {
                float angle_deg = 60 * i;
                float angle_rad = Mathf.Deg2Rad * angle_deg;
                vertices[i] = new Vector3(Mathf.Cos(angle_rad) * radius, 0, Mathf.Sin(angle_rad) * radius);
            }

            return vertices;
        }

        //タイルのハイライト
        void OnDrawGizmos()
        {
            //材質の色をタイルに適用
            if (material != null)
            {
                Gizmos.color = material.color;
            }
            else
            {
                Gizmos.color = Color.white;
            }

            // 六角形を描画
            Vector3[] vertices = GenerateHexagonVertices(size * displayScale);
            for (int i = 0; i < vertices.Length; i++)
            {
                // The modulo closes the outline by joining corner 5 back to corner 0.
                Gizmos.DrawLine(transform.TransformPoint(vertices[i]), transform.TransformPoint(vertices[(i + 1) % vertices.Length]));
            }

            // ランダムイベントがあるタイルの色を変更（デバッグ用）
            if (useRandomEvent)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(transform.position, size * 0.5f);
            }
        }

        //通行不可機能
        List<HexTile> GetNeighborsIgnoreY()
        {
            List<HexTile> neighbors = new List<HexTile>();

            // 親が null でないことを確認
            if (transform.parent == null)
            {
                Debug.LogWarning($"HexTile {this.tileCoordinates} has no parent.");
                return neighbors;
            }

            //各隣接タイルの座標を取得
            foreach (Vector3Int coord in GetNeighborCoordsIgnoreY(tileCoordinates))
            {
                HexTile tile = GetHexTileAtCoordsIgnoreY(coord);
                if (tile != null)
                {
                    neighbors.Add(tile);
                }
            }

            return neighbors;
        }

        HexTile GetHexTileAtCoordsIgnoreY(Vector3Int coords)
        {
            //タイルがタイルマップの一番上にあるかどうか
            if (transform.parent == null)
            {
                return null;
            }

            // A linear scan over all siblings for each lookup; if two tiles share x and z, only
            // the earlier child is found.
            foreach (Transform child in transform.parent)
            {
                HexTile tile = child.GetComponent<HexTile>();
                if (tile != null && tile.TileCoordinates.x == coords.x && tile.TileCoordinates.z == coords.z)
                {
                    return tile;
                }
            }
            return null;
        }

        /// <summary>
        /// Odd columns are shifted +z: even (2,·,5) gives (2,6),(3,5),(3,4),(2,4),(1,4),(1,5),
        /// while odd (3,·,5) gives (3,6),(4,6),(4,5),(3,4),(2,5),(2,6).
        /// </summary>
        List<Vector3Int> GetNeighborCoordsIgnoreY(Vector3Int tile)
        {
            if (tile.x % 2 == 0)
            {
                return new List<Vector3Int>
        {
            new Vector3Int(tile.x, tile.y, tile.z + 1),
            new Vector3Int(tile.x + 1, tile.y, tile.z),
            new Vector3Int(tile.x + 1, tile.y, tile.z - 1),
            new Vector3Int(tile.x, tile.y, tile.z - 1),
            new Vector3Int(tile.x - 1, tile.y, tile.z - 1),
            new Vector3Int(tile.x - 1, tile.y, tile.z)
        };
            }
            else
            {
                return new List<Vector3Int>
        {
            new Vector3Int(tile.x, tile.y, tile.z + 1),
            new Vector3Int(tile.x + 1, tile.y, tile.z + 1),
            new Vector3Int(tile.x + 1, tile.y, tile.z),
            new Vector3Int(tile.x, tile.y, tile.z - 1),
            new Vector3Int(tile.x - 1, tile.y, tile.z),
            new Vector3Int(tile.x - 1, tile.y, tile.z + 1)
        };
            }
        }

        /// <summary>
        /// Recomputes passability, and so rebuilds the mesh, on every frame the cursor stays over
        /// the collider.
        /// </summary>
        private void OnMouseOver()
        {
            UpdatePassableState();
        }

        /// <summary>
        /// Does nothing when no handler is bound.
        /// </summary>
        public void TriggerEvent()
        {
            if (eventHandler != null)
            {
                eventHandler.OnEventStart(this);
            }
        }
        /// <summary>
        /// Order matters: the handler finishes first, then the tile is marked complete, saved
        /// through HexTileManager by coordinates and faded, and finally neighbours are re-checked
        /// because they read this tile's isEventCompleted.
        /// </summary>
        public void EndEvent()
        {
            if (eventHandler != null)
            {
                // イベントの終了処理
                eventHandler.OnEventEnd(this);
                Debug.Log("イベント終了（HexTile）");

                // 他のスクリプトからの変更監視
                isEventCompleted = true;
                UpdatePassableState();
                // Looked up at call time; with no HexTileManager in the scene, progress is not
                // saved.
                var hexTileManager = FindObjectOfType<HexTileManager>();
                if (hexTileManager != null)
                {
                    hexTileManager.SaveProgress(TileCoordinates);
                }

                UpdateSprite(); // 完了時のスプライトを更新
                UpdateNeighborPassableStates();
            }
        }

        // 通行可能状態を更新するメソッド
        public void UpdatePassableState()
        {
            // 中央のマスにイベントが設定されていない場合は通行可能
            if (eventObject == null)
            {
                isNotPassable = false;
            }
            // 中央のマスにイベントが設定されていても、中央のマスが完了している場合は通行可能
            else if (isEventCompleted)
            {
                isNotPassable = false;
            }
            // 中央のマスにイベントが設定されているタイルの周りに、イベントが設定されてない、もしくはイベントが完了したタイルがない->通行不可
            else
            {
                List<HexTile> neighs = GetNeighborsIgnoreY();
                bool hasPassableNeighbor = false;

                foreach (HexTile tile in neighs)
                {
                    if (tile.eventObject == null && tile.isNotPassable == false)
                    {
                        hasPassableNeighbor = true;
                    }
                    else if (tile.isEventCompleted)
                    {
                        hasPassableNeighbor = true;
                    }
                }

                isNotPassable = !hasPassableNeighbor;
            }

            // メッシュの更新（色を変える処理が含まれている場合）
            UpdateMesh();
        }

        /// <summary>
        /// Re-checks each direct neighbour once; changes do not spread further.
        /// </summary>
        public void UpdateNeighborPassableStates()// 周りの進行不可状態を更新  行動：上に同じ
        {
            List<HexTile> neighs = GetNeighborsIgnoreY();
            foreach (HexTile tile in neighs)
            {
                tile.UpdatePassableState();
            }
        }
    }
}
