// Stand-in for the Unity engine (not Unity's code): text layout and meshes. Each character, a
// newline included, gets one quad of four vertices (top-left, top-right, bottom-right,
// bottom-left); lines break at newlines only.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight,
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow,
    }

    public enum VerticalWrapMode
    {
        Truncate,
        Overflow,
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public struct UILineInfo
    {
        public int height;
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public TextAnchor textAnchor;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public FontStyle fontStyle;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public Color color;
    }

    public class TextGenerator
    {
        static readonly Regex s_Tags = new Regex("</?(b|i|size=[^>]*|size|color=[^>]*|color)>");
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<UICharInfo> m_Chars = new List<UICharInfo>();
        readonly List<UILineInfo> m_Lines = new List<UILineInfo>();

        public IList<UIVertex> verts { get { return m_Verts; } }
        public int characterCount { get { return m_Chars.Count; } }

        public UILineInfo[] GetLinesArray() { return m_Lines.ToArray(); }
        public UICharInfo[] GetCharactersArray() { return m_Chars.ToArray(); }

        static string[] Lines(string str, TextGenerationSettings settings)
        {
            // Rich-text tags are only stripped here, so bold, italic, size and colour have no
            // effect; Unity applies them.
            return (settings.richText ? s_Tags.Replace(str ?? "", "") : str ?? "").Split('\n');
        }

        static float Width(string line, int size)
        {
            float width = 0;
            foreach (char c in line)
            {
                width += Font.Advance(c, size);
            }
            return width;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float width = 0;
            foreach (string line in Lines(str, settings))
            {
                width = Math.Max(width, Width(line, settings.fontSize));
            }
            return width;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return Lines(str, settings).Length * Font.LineHeight(settings.fontSize);
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear();
            m_Chars.Clear();
            m_Lines.Clear();
            string[] lines = Lines(str, settings);
            int size = settings.fontSize;
            int lineHeight = Font.LineHeight(size);
            Vector2 extents = settings.generationExtents;
            int anchor = (int)settings.textAnchor;
            float alignX = (anchor % 3) / 2f;
            float alignY = (anchor / 3) / 2f;
            float left = -settings.pivot.x * extents.x;
            // lineSpacing, the font and both overflow modes are never read here: lines sit exactly
            // Font.LineHeight apart and nothing is cut off, unlike Unity.
            float top = (1 - settings.pivot.y) * extents.y - alignY * (extents.y - lines.Length * lineHeight);
            for (int l = 0; l < lines.Length; l++)
            {
                float y = top - l * lineHeight;
                float x = left + alignX * (extents.x - Width(lines[l], size));
                m_Lines.Add(new UILineInfo { height = lineHeight });
                string chars = l < lines.Length - 1 ? lines[l] + "\n" : lines[l];
                foreach (char c in chars)
                {
                    float advance = c == '\n' ? 0 : Font.Advance(c, size);
                    m_Chars.Add(new UICharInfo { cursorPos = new Vector2(x, y), charWidth = advance });
                    AddQuad(x, y, x + advance, y - lineHeight, settings.color);
                    x += advance;
                }
            }
            return true;
        }

        void AddQuad(float x0, float y0, float x1, float y1, Color color)
        {
            m_Verts.Add(new UIVertex { position = new Vector3(x0, y0), color = color, uv0 = new Vector2(0, 1) });
            m_Verts.Add(new UIVertex { position = new Vector3(x1, y0), color = color, uv0 = new Vector2(1, 1) });
            m_Verts.Add(new UIVertex { position = new Vector3(x1, y1), color = color, uv0 = new Vector2(1, 0) });
            m_Verts.Add(new UIVertex { position = new Vector3(x0, y1), color = color, uv0 = new Vector2(0, 0) });
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    /// <summary>Keeps the mesh that its graphic built last.</summary>
    public class CanvasRenderer : Component
    {
        Mesh m_Mesh;

        public void SetMesh(Mesh mesh) { m_Mesh = mesh; }
        public Mesh GetMesh() { return m_Mesh; }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();

        public int currentVertCount { get { return m_Verts.Count; } }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            for (int i = 0; i < 4; i++)
            {
                m_Verts.Add(verts[i]);
            }
        }

        public void FillMesh(Mesh mesh)
        {
            Vector3[] positions = new Vector3[m_Verts.Count];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = m_Verts[i].position;
            }
            // Only positions reach the mesh here; Unity's FillMesh also writes colours, UVs and
            // triangle indices.
            mesh.vertices = positions;
        }
    }
}
