/*
 * A mesh effect for a sibling Text that adds one red quad under each line, built from the vertices
 * of a separately generated underscore glyph. It assumes the text mesh holds four vertices per
 * character of text.text plus one quad per newline. It walks those vertices line by line to find
 * each line's left and right edges, then appends the underline quad. AddUnderlineQuad tiles a span
 * into several padded underscore-width quads instead of one stretched quad.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.LGui
{
    /// <summary>
    /// 富文本的设置
    /// </summary>
    [AddComponentMenu("UI/Effects/TextRich")]
    public class TextRich : BaseMeshEffect
    {
        /// <summary>
        /// 缓存点
        /// </summary>
        private readonly UIVertex[] m_TempVerts = new UIVertex[4];

        protected TextRich()
        {
        }

        /// <summary>
        /// Adds the underline quad.
        /// </summary>
        /// <param name="toFill">The mesh to add the quads to.</param>
        /// <param name="underlineVerts">The underscore glyph's vertices.</param>
        /// <param name="startX">Start x.</param>
        /// <param name="endX">End x.</param>
        /// <param name="color">Color.</param>
        private void AddUnderlineQuad(VertexHelper toFill, IList<UIVertex> underlineVerts, float startX, float endX, Color color, int lineIdx)
        {
            // The span is cut into as many whole underscore widths as fit, at least one, each
            // spaceX wide: startX 0, endX 100 and a glyph 30 wide give num 3 and spaceX 33.33.
            float endPosTextDistance = endX - startX;
            float maxx = underlineVerts[1].position.x - underlineVerts[0].position.x;
            int num = (int)(endPosTextDistance / maxx);
            if (num == 0)
            {
                num = 1;
            }
            float spaceX = endPosTextDistance / num;

            for (int i = 0; i < num; i++)
            {
                for (int vi = 0; vi < 4; ++vi)
                {
                    int index = vi & 3;
                    // lineIdx * 8 steps two quads per line into underlineVerts; vi & 3 equals vi
                    // here because vi stays below 4.
                    m_TempVerts[index] = underlineVerts[index + lineIdx * 8];
                    m_TempVerts[index].color = color;
                    if (index == 0 || index == 3)
                    {
                        // Left corners sit 2.5 before the segment and right corners 2.5 after it,
                        // so neighbouring quads overlap by 5.
                        m_TempVerts[index].position.x = startX - 2.5f;
                    }
                    else
                    {
                        m_TempVerts[index].position.x = startX + spaceX + 2.5f;
                    }

                    if (index == 3)
                    {
                        float dis1 = m_TempVerts[1].position.x - m_TempVerts[0].position.x;
                        // The quad's width is spaceX + 5, so exactly 5 means a zero-width segment
                        // (startX equal to endX), and no quad is added for it.
                        bool isPaddingOnly = dis1 == 5;
                        if (!isPaddingOnly)
                        {
                            toFill.AddUIVertexQuad(m_TempVerts);
                        }
                    }
                }
                startX = startX + spaceX;
            }
        }
        ///<summary>
        ///修改顶点缓存
        ///</summary>
        ///<param name="vertexList"></param>
        public override void ModifyMesh(VertexHelper vertexList)
        {
            if (!IsActive())
                return;



            Text text = GetComponent<Text>();
            if (text == null)
            {
                Debug.LogError("TextRich Missing Text component");
                return;
            }
            int count = vertexList.currentVertCount;
            if (count < 4)
            {
                return;
            }

            string[] lines = text.text.Split('\n');

            // The underscore is generated with the Text's own settings and rect size, so its
            // height, uv and size match the text.
            Vector2 extents = text.rectTransform.rect.size;
            var settings = text.GetGenerationSettings(extents);
            // A separate generator builds a single underscore; its vertices supply the underline's
            // y position on the first line, uv and colour template. Each later line moves that y
            // by its own offset from the first line.
            TextGenerator generator = new TextGenerator();
            float crossLineWidth = generator.GetPreferredWidth("_", settings);
            float lineWidthAll = text.preferredWidth;

            int maxWidth = Mathf.RoundToInt(lineWidthAll / crossLineWidth);
            generator.Populate("_", settings);
            IList<UIVertex> vts = generator.verts;

            int index = 0;
            float firstLineY = 0;
            float lineOffsetY = 0;
            for (int j = 0; j < lines.Length; j++)
            {
                string line = lines[j];
                float minx = 0;
                float maxx = 0;
                // The line's first quad (a glyph, or the newline of an empty line) gives its y.
                if (index * 4 + 3 < count)
                {
                    // Vertex 3 of a text quad is its bottom-left corner. The first line's y
                    // becomes the reference, and each later line records its distance from it,
                    // which is negative in Unity's y-up space.
                    vertexList.PopulateUIVertex(ref m_TempVerts[3], index * 4 + 3);
                    if (j == 0)
                    {
                        firstLineY = m_TempVerts[3].position.y;
                    }
                    lineOffsetY = m_TempVerts[3].position.y - firstLineY;
                }
                // Empty lines skip this loop and keep minx and maxx at 0, which gives a zero-width
                // underline at x 0.
                for (int i = 0; i < line.Length; i++)
                {
                    int idx0 = (index * 4) + 3;
                    // If the mesh runs out before the characters do, the method returns at once,
                    // so this line and every later line get no underline.
                    if (idx0 > count - 1)
                        return;

                    int idx3 = (index * 4) + 2;
                    vertexList.PopulateUIVertex(ref m_TempVerts[2], idx3);
                    vertexList.PopulateUIVertex(ref m_TempVerts[3], idx0);
                    // The line's first glyph gives its left end.
                    if (i == 0)
                    {
                        minx = m_TempVerts[3].position.x;
                    }
                    maxx = m_TempVerts[2].position.x;
                    index++;
                }

                for (int vi = 0; vi < 4; ++vi)
                {
                    int index2 = vi & 3;
                    m_TempVerts[index2] = vts[index2];
                    m_TempVerts[index2].color = Color.red;
                    // The underscore's y is shifted by this line's offset, and x is replaced below
                    // by the line's edges, stretching the single glyph from minx to maxx.
                    m_TempVerts[index2].position.y = vts[index2].position.y + lineOffsetY;
                    // Every uv is moved by 0.01 down and left.
                    m_TempVerts[index2].uv0 = vts[index2].uv0 - new Vector2(0.01f, 0.01f);
                    if (vi == 0)
                    {
                        m_TempVerts[index2].position.x = minx;
                    }
                    else if (vi == 1 || vi == 2)
                    {
                        m_TempVerts[index2].position.x = maxx;
                    }
                    else if (index2 == 3)
                    {
                        m_TempVerts[index2].position.x = minx;
                        vertexList.AddUIVertexQuad(m_TempVerts);
                    }

                }
                // Skips the quad counted for the newline so that index points at the next line's
                // first glyph.
                index++;
            }
        }

    }
}
