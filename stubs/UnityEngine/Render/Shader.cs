// Stand-in for UnityEngine.Shader: the built-in shaders the game asks for by name, with their declared properties and defaults.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> BuiltIn = new Dictionary<string, Shader>();

        private readonly Dictionary<string, object> _properties;

        static Shader()
        {
            // Standard: the properties the game touches, with Unity's opaque defaults.
            Add(new Shader("Standard", 2000, new Dictionary<string, object>
            {
                { "_Color", Color.white }, { "_MainTex", null }, { "_Mode", 0f },
                { "_SrcBlend", 1f }, { "_DstBlend", 0f }, { "_ZWrite", 1f },
            }));
            Add(new Shader("Sprites/Default", 3000, new Dictionary<string, object>
            {
                { "_Color", Color.white }, { "_MainTex", null },
            }));
        }

        private static void Add(Shader s) { BuiltIn[s.name] = s; }

        private Shader(string name, int renderQueue, Dictionary<string, object> properties)
        {
            this.name = name;
            this.renderQueue = renderQueue;
            _properties = properties;
        }

        public int renderQueue { get; }

        /// The shader of that name, or null when there is none.
        public static Shader Find(string name) =>
            name != null && BuiltIn.TryGetValue(name, out Shader s) ? s : null;

        internal bool HasProperty(string property) => _properties.ContainsKey(property);

        internal bool TryGetDefault(string property, out object value) => _properties.TryGetValue(property, out value);
    }
}
