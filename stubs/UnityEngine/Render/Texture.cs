// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: sizes kept as data (no pixels are stored or drawn).
namespace UnityEngine
{
    public partial class Texture : Object
    {
        private int _width;
        private int _height;

        protected Texture() { }

        protected Texture(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public int width => _width;
        public int height => _height;
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { name = ""; }
    }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { name = ""; }
    }
}
