// Stand-in for UnityEngine.Material: a shader plus named property values, keywords and render queue (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        [SerializeField] private string m_ShaderName;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private int m_CustomRenderQueue = -1;
        private Shader _shader;
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private HashSet<string> _keywords = new HashSet<string>();

        /// For the asset loader: a material filled in afterwards (shader by name in m_ShaderName).
        protected Material() { }

        public Material(Shader shader)
        {
            _shader = shader;
            m_ShaderName = shader != null ? shader.name : null;
            name = "";
        }

        /// A copy of another material: shader, values, keywords, render queue and name.
        public Material(Material source)
        {
            _shader = source.shader;
            m_ShaderName = source.m_ShaderName;
            m_Color = source.m_Color;
            m_CustomRenderQueue = source.m_CustomRenderQueue;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
            _textures = new Dictionary<string, Texture>(source._textures);
            _keywords = new HashSet<string>(source._keywords);
            name = source.name;
        }

        public Shader shader
        {
            get
            {
                if (_shader == null && !string.IsNullOrEmpty(m_ShaderName)) _shader = Shader.Find(m_ShaderName);
                return _shader;
            }
            set { _shader = value; m_ShaderName = value != null ? value.name : null; }
        }

        /// The "_Color" property.
        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        /// The "_MainTex" property.
        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        /// The shader's queue unless one was set (-1 goes back to the shader's).
        public int renderQueue
        {
            get => m_CustomRenderQueue >= 0 ? m_CustomRenderQueue : (shader != null ? shader.renderQueue : 2000);
            set => m_CustomRenderQueue = value;
        }

        /// True when the shader declares the property, or a value for it was set on this material.
        public bool HasProperty(string name) =>
            (shader != null && shader.HasProperty(name))
            || _floats.ContainsKey(name) || _colors.ContainsKey(name) || _textures.ContainsKey(name);

        public void SetColor(string name, Color value)
        {
            if (name == "_Color") m_Color = value;
            else _colors[name] = value;
        }

        public Color GetColor(string name)
        {
            if (name == "_Color") return m_Color;
            if (_colors.TryGetValue(name, out Color c)) return c;
            return shader != null && shader.TryGetDefault(name, out object d) && d is Color dc ? dc : Color.clear;
        }

        public void SetFloat(string name, float value) { _floats[name] = value; }

        public float GetFloat(string name)
        {
            if (_floats.TryGetValue(name, out float f)) return f;
            return shader != null && shader.TryGetDefault(name, out object d) && d is float df ? df : 0f;
        }

        // Unity keeps ints as floats.
        public void SetInt(string name, int value) { _floats[name] = value; }
        public int GetInt(string name) => (int)GetFloat(name);

        public void SetTexture(string name, Texture value) { _textures[name] = value; }
        public Texture GetTexture(string name) => _textures.TryGetValue(name, out Texture t) ? t : null;

        public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
    }
}
