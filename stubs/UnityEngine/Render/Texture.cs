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

        /// For the asset loader: a texture of the size in a PNG file's header (pixels are not read).
        internal static Texture2D FromPngFile(string path)
        {
            var header = new byte[24];
            using (var f = System.IO.File.OpenRead(path))
            {
                if (f.Read(header, 0, 24) < 24) return new Texture2D(1, 1);
            }
            // Width and height are big-endian ints at bytes 16 and 20 (the IHDR chunk).
            int w = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
            int h = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
            return new Texture2D(w, h);
        }
    }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { name = ""; }
    }
}
