/*
 * A mesh effect for a sibling Text that widens letter spacing by sliding each character quad right
 * in proportion to its position in its line. spacing is a percentage of the font size. Left,
 * centre or right alignment decides how far each line is pulled back left so it keeps its anchor.
 * It walks the quads assuming four vertices per character plus one quad per newline.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// 文本间隔
    /// </summary>
    [AddComponentMenu("UI/Effects/TextSpacing")]
    public class TextSpacing : BaseMeshEffect
    {
        [SerializeField]
        private float m_spacing = 0;

        /// <summary>
        /// Scratch vertices reused for every quad that ModifyMesh reads and writes back.
        /// </summary>
        UIVertex vert1, vert2, vert3, vert4;

        protected TextSpacing()
        {
        }

        /// <summary>
        /// Gets or sets the spacing.
        /// </summary>
        /// <value>The spacing.</value>
        public float spacing
        {
            get { return m_spacing; }
            set
            {
                // Equal values return early; any change marks the graphic's vertices dirty so
                // ModifyMesh runs again on the next rebuild.
                if (m_spacing == value) return;
                m_spacing = value;
                if (graphic != null) graphic.SetVerticesDirty();
            }
        }
        /// <summary>
        /// Modifies the mesh.
        /// </summary>
        /// <param name="verts">Verts.</param>
        public override void ModifyMesh(VertexHelper verts)
        {
            if (!IsActive()) return;
            Text text = GetComponent<Text>();
            if (text == null)
            {
                Debug.LogError("Textpacing: Missing Text component");
                return;
            }

            string[] lines = text.text.Split('\n');

            Vector3 pos;
            // Spacing 10 with font size 20 gives 2 units between neighbouring characters.
            float letterOffset = spacing * text.fontSize / 100;

            float alignmentFactor;
            switch (text.alignment)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    alignmentFactor = 0;
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    alignmentFactor = 0.5f;
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    alignmentFactor = 1f;
                    break;
                default:
                    alignmentFactor = 0;
                    break;
            }

            int index = 0;
            for (int j = 0; j < lines.Length; j++)
            {
                string line = lines[j];

                // For a 3-character line with letterOffset 2, left alignment shifts the characters
                // by 0, 2, 4. Centre has lineOffset 2 and shifts by -2, 0, 2. Right has lineOffset
                // 4 and shifts by -4, -2, 0.
                float lineOffset = ((line.Length - 1) * letterOffset) * alignmentFactor;

                for (int i = 0; i < line.Length; i++)
                {
                    int idx0 = (index * 4) + 3;
                    // Stops the whole pass when the mesh has fewer quads than the text has
                    // characters.
                    if (idx0 > verts.currentVertCount - 1) return;
                    int idx1 = index * 4;
                    int idx2 = (index * 4) + 1;
                    int idx3 = (index * 4) + 2;

                    verts.PopulateUIVertex(ref vert1, idx1);
                    verts.PopulateUIVertex(ref vert2, idx2);
                    verts.PopulateUIVertex(ref vert3, idx3);
                    verts.PopulateUIVertex(ref vert4, idx0);

                    pos = Vector3.right * ((letterOffset * i) - lineOffset);
                    vert1.position += pos;
                    vert2.position += pos;
                    vert3.position += pos;
                    vert4.position += pos;

                    verts.SetUIVertex(vert1, idx1);
                    verts.SetUIVertex(vert2, idx2);
                    verts.SetUIVertex(vert3, idx3);
                    verts.SetUIVertex(vert4, idx0);

                    index++;
                }
                // Skips the newline's quad so that index lines up with the next line's first
                // character.
                index++;
            }
        }
    }
}
