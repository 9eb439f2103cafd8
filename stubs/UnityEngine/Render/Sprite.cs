// Stand-in for UnityEngine.Sprite: a rectangle of a texture with a pivot and pixels-per-unit, giving its size in world units.
namespace UnityEngine
{
    public sealed partial class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _pivot;
        private float _pixelsPerUnit = 100f;

        private Sprite() { }

        /// pivot is normalised (0..1 over the rect), as Unity's Sprite.Create takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                _texture = texture,
                _rect = rect,
                _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _pixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : "",
            };
        }

        public Texture2D texture => _texture;
        public Rect rect => _rect;

        /// Pivot in pixels from the rect's bottom-left corner.
        public Vector2 pivot => _pivot;

        public float pixelsPerUnit => _pixelsPerUnit;

        /// Local bounds in world units, centred relative to the pivot.
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0f);
                var center = new Vector3((_rect.width / 2f - _pivot.x) / _pixelsPerUnit,
                    (_rect.height / 2f - _pivot.y) / _pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
