/*
 * Serializable plain class holding map layout values and a tile list, the same fields as
 * HexTileMapData but without the player tile coordinates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HexEditor
{
    [System.Serializable]
    public class HexTileManagerData
    {
        public int mapWidth;
        public int mapHeight;
        public float tileSize;
        public float planeHeight;
        public float displayScale;
        public float yScale;
        public List<HexTileData> hexTileDataList = new List<HexTileData>();
    }
}
