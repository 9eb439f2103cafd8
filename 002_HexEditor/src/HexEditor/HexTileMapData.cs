/*
 * ScriptableObject asset storing a hex map's layout, its tile list and two player tiles:
 * initialTileCoordinates for a fresh start and currentTileCoordinates, which is saved with
 * progress.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HexEditor
{
    [CreateAssetMenu(fileName = "HexTileMapData", menuName = "HexEditor/HexTileMapData", order = 1)]
    public class HexTileMapData : ScriptableObject
    {
        public Vector3Int initialTileCoordinates;
        public Vector3Int currentTileCoordinates;
        public int mapWidth;
        public int mapHeight;
        public float tileSize;
        public float planeHeight;
        public float displayScale;
        public float yScale;
        public List<HexTileData> hexTileDataList = new List<HexTileData>();
    }
}
