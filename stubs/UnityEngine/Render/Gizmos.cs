// Stand-in for UnityEngine.Gizmos: keeps the colour; the draw calls do nothing since nothing is drawn.
namespace UnityEngine
{
    public sealed partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
