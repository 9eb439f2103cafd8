/*
 * Serializable snapshot of one tile's placement, size, material, passability, coordinates and
 * event settings, referring to the material and event object by name or path rather than by
 * object.
 */
using UnityEngine;

namespace HexEditor
{
    [System.Serializable]
    public class HexTileData
    {
        public Vector3 position;
        public float size;
        public string materialName;
        public string materialPath;
        public bool isNotPassable;

        // ゲーム側からは見えなくてもいいと思う
        public float displayScale;
        public Vector3Int tileCoordinates;

        public float planeHeight;
        public bool useRandomEvent;
        public string eventListName;
        public string eventObjectName; // ゲームオブジェクトの名前を保存する
        public bool isEventCompleted;
    }
}
