// Stand-in for TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro and TextAlignmentOptions: the text and its settings,
// and a layout of its characters (rich-text tags removed) estimated from the font size. No glyphs, no drawing.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// The values follow TextMeshPro's, with the horizontal part in the low byte and the vertical
    /// part in the next, but TextMeshPro's baseline, midline, capline, flush and geometry-centre
    /// options are left out.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 0x101, Top = 0x102, TopRight = 0x104, TopJustified = 0x108,
        Left = 0x201, Center = 0x202, Right = 0x204, Justified = 0x208,
        BottomLeft = 0x401, Bottom = 0x402, BottomRight = 0x404, BottomJustified = 0x408,
    }

    public abstract partial class TMP_Text : MaskableGraphic, ILayoutElement
    {
        // Estimated font metrics, in units of the point size: no font file is read.
        private const float Ascent = 0.95f, Descent = 0.25f, WideAdvance = 1f, NarrowAdvance = 0.5f;

        [SerializeField] protected string m_text = "";
        [SerializeField] private float m_fontSize = 36f;
        [SerializeField] private TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] private bool m_isRichText = true;
        [SerializeField] private bool m_enableWordWrapping = true;
        [SerializeField] private TMP_FontAsset m_fontAsset;

        private TMP_TextInfo m_textInfo;
        private bool dirty = true;
        private Rect laidOutRect;

        public virtual string text { get => m_text; set { if (m_text == value) return; m_text = value ?? ""; dirty = true; } }

        public float fontSize { get => m_fontSize; set { m_fontSize = value; dirty = true; } }

        public TextAlignmentOptions alignment { get => m_textAlignment; set { m_textAlignment = value; dirty = true; } }

        public bool richText { get => m_isRichText; set { m_isRichText = value; dirty = true; } }

        public bool enableWordWrapping { get => m_enableWordWrapping; set { m_enableWordWrapping = value; dirty = true; } }

        public TMP_FontAsset font { get => m_fontAsset; set { m_fontAsset = value; dirty = true; } }

        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        public TMP_TextInfo textInfo => m_textInfo ?? (m_textInfo = new TMP_TextInfo(this));

        // Width of the longest line without wrapping; height of the lines wrapped at the rect's width.
        public float preferredWidth
        {
            get { float w = 0f; foreach (var line in Layout(Parse(), float.PositiveInfinity)) w = Math.Max(w, line.width); return w; }
        }

        public float preferredHeight
        {
            get { float h = 0f; foreach (var line in Layout(Parse(), WrapWidth)) h += line.height; return h; }
        }

        // Lays the text out now and fills textInfo, as a mesh update does.
        public virtual void ForceMeshUpdate() => Generate();

        // The geometry of meshInfo[index] would go to the renderer here; nothing is drawn.
        public virtual void UpdateGeometry(Mesh mesh, int index) { }

        // A text is laid out again at the end of a frame in which it or its rect changed, as rendering would.
        protected virtual void LateUpdate()
        {
            if (dirty || rectTransform.rect != laidOutRect) Generate();
        }

        // ---- ILayoutElement
        public virtual float minWidth => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        // ---- parsing: characters with their point size and font (material), rich-text tags removed
        private struct Glyph { public char c; public float size; public int material; }

        private class Line
        {
            public readonly List<int> glyphs = new List<int>();
            public float width, size, height;
        }

        private static readonly HashSet<string> TagNames = new HashSet<string>
        {
            "b", "i", "u", "s", "size", "color", "alpha", "font", "mark", "sup", "sub", "br", "align", "line-height",
            "cspace", "mspace", "voffset", "nobr", "sprite", "style", "space", "indent", "pos", "margin", "width",
            "lowercase", "uppercase", "smallcaps", "link", "gradient", "rotate", "material", "font-weight", "line-indent",
        };

        private List<string> fontNames = new List<string>();

        private List<Glyph> Parse()
        {
            var glyphs = new List<Glyph>();
            var sizes = new Stack<float>();
            var fonts = new Stack<int>();
            float size = m_fontSize;
            int material = 0;
            fontNames = new List<string> { "" };
            string s = m_text ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                if (m_isRichText && s[i] == '<')
                {
                    int end = s.IndexOf('>', i + 1);
                    string tag = end > i ? s.Substring(i + 1, end - i - 1) : null;
                    if (tag != null && TryTag(tag, ref size, ref material, sizes, fonts, glyphs)) { i = end; continue; }
                }
                glyphs.Add(new Glyph { c = s[i], size = size, material = material });
            }
            return glyphs;
        }

        private bool TryTag(string tag, ref float size, ref int material, Stack<float> sizes, Stack<int> fonts, List<Glyph> glyphs)
        {
            bool closing = tag.StartsWith("/");
            string body = closing ? tag.Substring(1) : tag;
            int eq = body.IndexOfAny(new[] { '=', ' ' });
            string name = (eq >= 0 ? body.Substring(0, eq) : body).ToLowerInvariant();
            string arg = eq >= 0 ? body.Substring(eq + 1).Trim().Trim('"', '\'') : "";
            if (name.StartsWith("#") && !closing) return true; // <#RRGGBB> colour
            if (!TagNames.Contains(name)) return false;
            // Only br, size and font change the layout here. TextMeshPro also applies the others,
            // such as cspace, indent, align and line-height, and its sprite tag adds a character,
            // while this stub just drops them.
            switch (name)
            {
                case "br" when !closing:
                    glyphs.Add(new Glyph { c = '\n', size = size, material = material });
                    break;
                case "size":
                    if (closing) { size = sizes.Count > 0 ? sizes.Pop() : m_fontSize; break; }
                    sizes.Push(size);
                    size = ParseSize(arg, size);
                    break;
                case "font":
                    if (closing) { material = fonts.Count > 0 ? fonts.Pop() : 0; break; }
                    fonts.Push(material);
                    // Each new font name gets the next mesh index. TextMeshPro instead loads the
                    // named font asset and shows the tag as text when none is found, while this
                    // stub accepts any name.
                    int idx = fontNames.IndexOf(arg);
                    if (idx < 0) { fontNames.Add(arg); idx = fontNames.Count - 1; }
                    material = idx;
                    break;
            }
            return true;
        }

        private float ParseSize(string arg, float current)
        {
            var inv = CultureInfo.InvariantCulture;
            string a = arg.Trim();
            if (a.EndsWith("%") && float.TryParse(a.TrimEnd('%'), NumberStyles.Float, inv, out float pct)) return m_fontSize * pct / 100f;
            if (a.EndsWith("em") && float.TryParse(a.Substring(0, a.Length - 2), NumberStyles.Float, inv, out float em)) return m_fontSize * em;
            if (a.EndsWith("px")) a = a.Substring(0, a.Length - 2);
            if (!float.TryParse(a, NumberStyles.Float, inv, out float v)) return current;
            return a.StartsWith("+") || a.StartsWith("-") ? m_fontSize + v : v;
        }

        // Full-width (CJK, kana, full-width forms) characters take a square; others half of it.
        private static float Advance(Glyph g)
        {
            if (g.c == '\n' || g.c == '\r' || g.c == '\u200B') return 0f;
            int c = g.c;
            bool wide = (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
                || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6);
            return g.size * (wide ? WideAdvance : NarrowAdvance);
        }

        private float WrapWidth => m_enableWordWrapping && rectTransform.rect.width > 0f ? rectTransform.rect.width : float.PositiveInfinity;

        // Splits into lines at line feeds and, when a character would pass wrapWidth, before it.
        private List<Line> Layout(List<Glyph> glyphs, float wrapWidth)
        {
            var lines = new List<Line>();
            Line line = null;
            for (int i = 0; i < glyphs.Count; i++)
            {
                var g = glyphs[i];
                float adv = Advance(g);
                // TextMeshPro moves a whole overflowing word to the next line and breaks inside a
                // word only when that word alone is too long; here the line breaks right before
                // the overflowing character, even mid-word.
                if (line != null && line.glyphs.Count > 0 && !char.IsWhiteSpace(g.c) && line.width + adv > wrapWidth + 0.01f) line = null;
                if (line == null) { line = new Line(); lines.Add(line); }
                line.glyphs.Add(i);
                line.width += adv;
                line.size = Math.Max(line.size, g.size);
                if (g.c == '\n') line = null;
            }
            foreach (var l in lines) l.height = l.size * (Ascent + Descent);
            return lines;
        }

        private void Generate()
        {
            dirty = false;
            laidOutRect = rectTransform.rect;
            var glyphs = Parse();
            var lines = Layout(glyphs, WrapWidth);
            var info = textInfo;
            var r = laidOutRect;
            int h = (int)m_textAlignment & 0xFF, v = (int)m_textAlignment & 0xFF00;
            float total = 0f;
            foreach (var l in lines) total += l.height;
            float top = v == 0x400 ? r.yMin + total : v == 0x200 ? r.center.y + total / 2f : r.yMax;

            info.characterCount = glyphs.Count;
            info.lineCount = lines.Count;
            // These arrays hold exactly characterCount and lineCount entries, whereas
            // TextMeshPro's can be longer, with spare entries past the counts.
            info.characterInfo = new TMP_CharacterInfo[glyphs.Count];
            info.lineInfo = new TMP_LineInfo[lines.Count];
            var visibleCounts = new int[fontNames.Count];

            for (int n = 0; n < lines.Count; n++)
            {
                var line = lines[n];
                float ascender = top, baseline = top - line.size * Ascent, descender = baseline - line.size * Descent;
                // Justified alignment (0x08) falls to the left edge here with no stretching,
                // unlike TextMeshPro, which spreads the words out to the full width.
                float x = h == 0x02 ? r.center.x - line.width / 2f : h == 0x04 ? r.xMax - line.width : r.xMin;
                int visible = 0;
                foreach (int i in line.glyphs)
                {
                    var g = glyphs[i];
                    float adv = Advance(g);
                    bool isVisible = !char.IsWhiteSpace(g.c) && !char.IsControl(g.c) && g.c != '\u200B';
                    var ci = new TMP_CharacterInfo
                    {
                        character = g.c, index = i, isVisible = isVisible, lineNumber = n, materialReferenceIndex = g.material,
                        pointSize = g.size, origin = x, xAdvance = x + adv, baseLine = baseline,
                        ascender = baseline + g.size * Ascent, descender = baseline - g.size * Descent,
                    };
                    ci.bottomLeft = new Vector3(x, ci.descender, 0f);
                    ci.topLeft = new Vector3(x, ci.ascender, 0f);
                    ci.topRight = new Vector3(x + adv, ci.ascender, 0f);
                    ci.bottomRight = new Vector3(x + adv, ci.descender, 0f);
                    if (isVisible) { ci.vertexIndex = visibleCounts[g.material] * 4; visibleCounts[g.material]++; visible++; }
                    info.characterInfo[i] = ci;
                    x += adv;
                }
                info.lineInfo[n] = new TMP_LineInfo
                {
                    characterCount = line.glyphs.Count, visibleCharacterCount = visible,
                    firstCharacterIndex = line.glyphs[0], lastCharacterIndex = line.glyphs[line.glyphs.Count - 1],
                    ascender = ascender, baseline = baseline, descender = descender, lineHeight = line.height, width = line.width,
                };
                top = descender;
            }

            // One mesh per font used, each holding a quad (bottom-left, top-left, top-right, bottom-right) per visible character.
            var old = info.meshInfo;
            info.meshInfo = new TMP_MeshInfo[fontNames.Count];
            for (int m = 0; m < fontNames.Count; m++)
                info.meshInfo[m] = new TMP_MeshInfo
                {
                    mesh = m < old.Length && old[m].mesh != null ? old[m].mesh : new Mesh(),
                    vertexCount = visibleCounts[m] * 4,
                    vertices = new Vector3[visibleCounts[m] * 4],
                };
            foreach (var ci in info.characterInfo)
            {
                if (!ci.isVisible) continue;
                var verts = info.meshInfo[ci.materialReferenceIndex].vertices;
                verts[ci.vertexIndex] = ci.bottomLeft;
                verts[ci.vertexIndex + 1] = ci.topLeft;
                verts[ci.vertexIndex + 2] = ci.topRight;
                verts[ci.vertexIndex + 3] = ci.bottomRight;
            }
        }
    }

    public partial class TextMeshProUGUI : TMP_Text { }

    public partial class TextMeshPro : TMP_Text { }
}
