// Stand-in for TMPro.TMP_TextInfo, TMP_CharacterInfo, TMP_MeshInfo and TMP_LineInfo: the laid-out characters,
// lines and quad vertices of a text, as the last mesh update left them.
using UnityEngine;

namespace TMPro
{
    public partial class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int lineCount;
        /// <summary>
        /// These start empty here, whereas TextMeshPro's TMP_TextInfo constructors allocate spare
        /// entries in advance.
        /// </summary>
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];

        public TMP_TextInfo() { }

        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
    }

    public partial struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public int lineNumber;
        public int materialReferenceIndex;
        public int vertexIndex;
        public float pointSize;
        public float origin;
        public float xAdvance;
        public float baseLine;
        public float ascender;
        public float descender;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
    }

    public partial struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
    }

    public partial struct TMP_LineInfo
    {
        public int characterCount;
        public int visibleCharacterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseline;
        public float descender;
        public float lineHeight;
        public float width;
    }
}
