using UnityEngine;

namespace HexEditor
{
    /// <summary>
    /// Implemented by the component on a tile's event object; the tile shows its sprite and text
    /// and calls the start and end hooks.
    /// </summary>
    public interface IHexTileEvent
    {
        Sprite eventSprite { get; }
        string EventText { get; }
        void OnEventStart(HexTile tile);
        void OnEventEnd(HexTile tile);
    }
}
