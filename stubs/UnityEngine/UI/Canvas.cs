// Stand-in for UnityEngine.Canvas: the root of a UI tree. No drawing; with ScreenSpaceOverlay the host lays the
// canvas RectTransform over the screen so that its world units are screen pixels.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public int sortingOrder { get; set; }
    }
}
