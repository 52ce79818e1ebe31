/*
 * Lays out a small markup language as a tree of child text and image objects inside a box of Width
 * by Height. A change to the text, font size, color, box size, line spacing or underline sprite
 * calls doAnalysis. That method resets the rect, destroys the previous children, parses the markup
 * into lines with splitString, builds and positions children with createDetail, then shrinks the
 * rect to the measured content. Parsing runs findLR over the string tag by tag and keeps a list of
 * opened and closed tags. Text between tags is wrapped to m_Width using font metrics and takes the
 * flags of every tag still open. Only m_childs, keyed by child name, survives a pass, so Get can
 * return the pieces.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorsaVel
{
    public class DorsaVelImageText : DorsaVelRect
    {
        /// <summary>
        /// Raw markup. The recognised tags are &lt;b&gt;, &lt;i&gt;, &lt;u&gt;, &lt;s&gt;,
        /// &lt;sp&gt;, &lt;size=N&gt;, &lt;event=name&gt;, and &lt;color=&gt; with one skipped
        /// character followed by eight hex digits.
        /// </summary>
        [SerializeField]
        string m_Text;

        /// <summary>
        /// Both module switches destroy the generated children and empty the text, so nothing laid
        /// out is carried over.
        /// </summary>
        override internal void OnToMoudleResources()
        {
            base.OnToMoudleResources();
            DestroyChildren();
            m_Text = "";
        }
        override internal void OnToMoudleEditor()
        {
            base.OnToMoudleEditor();
            DestroyChildren();
            m_Text = "";
        }
        override internal void OnMoudleInit()
        {
            base.OnMoudleInit();
        }

        /// <summary>
        /// Sets size and text without the equality checks the properties use, so a layout pass runs
        /// even when the values are unchanged.
        /// </summary>
        public void Init(int fontSize, string text)
        {
            m_FontSize = fontSize;
            m_Text = text;
            doAnalysis(m_Text);
        }

        public string Text
        {
            set
            {
                // These setters return early on an unchanged value, because every real change
                // destroys and rebuilds all children.
                if (m_Text == value)
                    return;
                m_Text = value;
                doAnalysis(m_Text);
            }
            get
            {
                return m_Text;
            }
        }

        public int FontSize
        {
            set
            {
                if (m_FontSize == value)
                    return;
                m_FontSize = value;
                doAnalysis(m_Text);
            }
            get
            {
                return m_FontSize;
            }
        }

        public Color Color
        {
            // Unlike the other setters this one has no equality check, so assigning the same color
            // still rebuilds the layout.
            set
            {
                m_Color = value;
                doAnalysis(m_Text);
            }
            get
            {
                return m_Color;
            }
        }

        public float Width
        {
            set
            {
                if (m_Width == value)
                    return;
                m_Width = value;
                doAnalysis(m_Text);
            }
            get
            {
                return m_Width;
            }
        }

        public float Height
        {
            set
            {
                if (m_Height == value)
                    return;
                m_Height = value;
                doAnalysis(m_Text);
            }
            get
            {
                return m_Height;
            }
        }

        public float LineSpace
        {
            set
            {
                if (m_LineSpace == value)
                    return;
                m_LineSpace = value;
                doAnalysis(m_Text);
            }
            get
            {
                return m_LineSpace;
            }
        }

        public string UnderlineSp
        {
            set
            {
                if (m_UnderlineSp == value)
                    return;
                m_UnderlineSp = value;
                doAnalysis(m_Text);
            }
            get
            {
                return m_UnderlineSp;
            }
        }

        /// <summary>
        /// Each dirty mark also re-runs the whole layout, destroying and recreating the children.
        /// </summary>
        public override void SetAllDirty()
        {
            base.SetAllDirty();
            doAnalysis(m_Text);
        }

        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private int m_FontSize = 18;
        /// <summary>
        /// m_Width is the wrap width for both text and sprites. m_Height only caps the rect, which
        /// shrinks to the laid-out height when that is smaller.
        /// </summary>
        [SerializeField]
        private float m_Width = 100;
        [SerializeField]
        private float m_Height = 100;
        [SerializeField]
        private float m_LineSpace = 1f;
        /// <summary>
        /// Sprite name used for the bar drawn under underlined text and through struck-out text.
        /// </summary>
        [SerializeField]
        private string m_UnderlineSp = "underline";

        private Dictionary<string, List<DorsaVelGraphic>> m_childs = new Dictionary<string, List<DorsaVelGraphic>>();
        /// <summary>
        /// Measured content size from createDetail; doAnalysis uses it to shrink the rect.
        /// </summary>
        private float m_RealHeight = 0;
        private float m_RealWidth = 0;
        /// <summary>
        /// Working state for one parse: every tag met so far in text order, and the lines built
        /// from the text. Both are emptied at the start of splitString and again at the end of
        /// doAnalysis.
        /// </summary>
        private List<TagsInfo> m_tagsInfo = new List<TagsInfo>();
        private List<StringLine> m_stringLines = new List<StringLine>();

        /// <summary>
        /// Style flags for one tag or one piece of text. The constructor names each instance
        /// child_N from the shared GlobalIndex counter. The counter advances on every construction,
        /// including instances made while probing tags, so names are unique but not consecutive.
        /// </summary>
        public class InfoType
        {
            public bool m_IsImage = false;
            public bool m_IsUnderline = false;
            public bool m_IsDeleteline = false;
            public bool m_IsEvent = false;
            public bool m_IsSize = false;
            public bool m_IsColor = false;
            public string m_Name;
            public int m_Size;
            public Color m_color;
            public InfoType()
            {
                m_Name = "child_" + GlobalIndex.ToString();
                ++GlobalIndex;
            }
        }

        /// <summary>
        /// One piece of text, or one sprite name, placed on a line with the merged flags of the
        /// tags around it. m_Line is the 1-based line count at the time the piece was added.
        /// </summary>
        private class StringInfo
        {
            public string m_Str;
            public InfoType m_InfoType = new InfoType();
            public int m_Line = 1;
            public StringInfo(string _str)
            {
                m_Str = _str;
            }

            /// <summary>
            /// Merges one open start tag into this piece. A tag from isStartTags sets at most one
            /// flag, so only one branch applies. &lt;b&gt; and &lt;i&gt; set none and fall to the
            /// last branch, which wraps the string in the tag text for rich text. Callers pass tags
            /// innermost first, so for &lt;b&gt;&lt;i&gt;x the piece becomes &lt;i&gt;x&lt;/i&gt;
            /// and then &lt;b&gt;&lt;i&gt;x&lt;/i&gt;&lt;/b&gt;. For nested size, color or event
            /// tags, the outermost one is applied last and wins.
            /// </summary>
            public void AddTags(TagsInfo tags)
            {
                if (tags.m_InfoType.m_IsImage)
                {
                    m_InfoType.m_IsImage = true;
                }
                else if (tags.m_InfoType.m_IsUnderline)
                {
                    m_InfoType.m_IsUnderline = true;
                }
                else if (tags.m_InfoType.m_IsDeleteline)
                {
                    m_InfoType.m_IsDeleteline = true;
                }
                else if (tags.m_InfoType.m_IsEvent)
                {
                    m_InfoType.m_IsEvent = true;
                    m_InfoType.m_Name = tags.m_InfoType.m_Name;
                }
                else if (tags.m_InfoType.m_IsSize)
                {
                    m_InfoType.m_IsSize = true;
                    m_InfoType.m_Size = tags.m_InfoType.m_Size;
                }
                else if (tags.m_InfoType.m_IsColor)
                {
                    m_InfoType.m_IsColor = true;
                    m_InfoType.m_color = tags.m_InfoType.m_color;
                }
                else
                {
                    m_Str = tags.m_StartTags + m_Str + tags.m_EndTags;
                }
            }

            /// <summary>
            /// Formats the piece's text, line and every flag as one comma-separated string.
            /// </summary>
            public string ToStr()
            {
                string t = m_Str;
                t += " , " + "line" + ": ";
                t += m_Line;
                t += " , " + "m_isImage" + ": ";
                t += m_InfoType.m_IsImage;
                t += " , " + "m_isUnderline" + ": ";
                t += m_InfoType.m_IsUnderline;
                t += " , " + "m_isDeleteline" + ": ";
                t += m_InfoType.m_IsDeleteline;
                t += " , " + "m_isEvent" + ": ";
                t += m_InfoType.m_IsEvent;
                t += " , " + "m_isSize" + ": ";
                t += m_InfoType.m_IsSize;
                t += " , " + "m_name" + ": ";
                t += m_InfoType.m_Name;
                t += " , " + "m_size" + ": ";
                t += m_InfoType.m_Size;
                t += " , " + "m_isColor" + ": ";
                t += m_InfoType.m_IsColor;
                t += " , " + "m_color" + ": ";
                t += m_InfoType.m_color;

                return t;
            }
        }

        /// <summary>
        /// m_IsMatch marks a start tag that has been closed, so a closed tag stops applying to the
        /// text after it.
        /// </summary>
        private class TagsInfo
        {
            /// <summary>
            /// m_StartTags holds the full start tag text, such as the whole &lt;size=24&gt;, and is
            /// empty for a closing tag. m_EndTags is the closing tag it waits for. The indices are
            /// the positions of its '&lt;' and '&gt;' in the markup, and m_IsStart tells start tags
            /// from end tags.
            /// </summary>
            public string m_StartTags;
            public string m_EndTags;
            public bool m_IsMatch;
            public int m_StartIndex;
            public int m_EndIndex;
            public bool m_IsStart;
            public InfoType m_InfoType = new InfoType();

            public TagsInfo(string start, string end, int sIndex, int eIndex, bool isStart, InfoType infoType)
            {
                m_StartTags = start;
                m_EndTags = end;
                m_IsMatch = false;
                m_StartIndex = sIndex;
                m_EndIndex = eIndex;
                m_IsStart = isStart;

                m_InfoType = infoType;
            }
        }

        /// <summary>
        /// One width-bounded piece from SplitWidth and its advance width, or -1 with no text as the
        /// wrap marker.
        /// </summary>
        private class StringWidth
        {
            public string m_Str;
            public float m_Width = 0;
        }

        /// <summary>
        /// One laid-out row: its pieces in order and the width used so far, checked against m_Width
        /// when more is appended.
        /// </summary>
        private class StringLine
        {
            public List<StringInfo> m_StringInfos = new List<StringInfo>();
            public float m_Width = 0;
        }

        /// <summary>
        /// Recognises a closing tag from the number of characters between '&lt;' and '&gt;'. For
        /// &lt;/color&gt; at 0..7 that count is 6, so the 8-character span is compared with
        /// &lt;/color&gt; and &lt;/event&gt;. Each Substring covers exactly L_index through
        /// R_index.
        /// </summary>
        bool isEndTags(int L_index, int R_index, string text, out string endTags)
        {
            endTags = "";
            int allLen = R_index - L_index - 1;

            if (allLen == 2)
            {
                string tags = text.Substring(L_index, 4);
                switch (tags)
                {
                    case "</b>":
                        endTags = "</b>";
                        return true;
                    case "</i>":
                        endTags = "</i>";
                        return true;
                    case "</u>":
                        endTags = "</u>";
                        return true;
                    case "</s>":
                        endTags = "</s>";
                        return true;
                    default:
                        return false;
                }
            }
            else if (allLen == 3)
            {
                string tags = text.Substring(L_index, 5);
                if (tags == "</sp>")
                {
                    endTags = "</sp>";
                    return true;
                }
                else
                    return false;
            }
            else if (allLen == 5)
            {
                string tags = text.Substring(L_index, 7);
                if (tags == "</size>")
                {
                    endTags = "</size>";
                    return true;
                }
                else
                    return false;
            }
            else if (allLen == 6)
            {
                string tags = text.Substring(L_index, 8);
                if (tags == "</color>")
                {
                    endTags = "</color>";
                    return true;
                }
                else if (tags == "</event>")
                {
                    endTags = "</event>";
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Recognises an opening tag, again by inner length, and returns its text, the end tag that
        /// closes it and the flags it sets; the InfoType is created even when nothing matches. For
        /// &lt;size=24&gt; at 0..8 the inner length is 7, so the digits between '=' and '&gt;' give
        /// m_Size 24. A value int.TryParse rejects leaves 0.
        /// </summary>
        bool isStartTags(int L_index, int R_index, string text, out string startTags, out string endTags, out InfoType infoType)
        {
            startTags = "";
            endTags = "";
            infoType = new InfoType();

            int allLen = R_index - L_index - 1;
            if (allLen == 1)
            {
                string tags = text.Substring(L_index, 3);
                switch (tags)
                {
                    case "<b>":
                        startTags = "<b>";
                        endTags = "</b>";
                        return true;
                    case "<i>":
                        startTags = "<i>";
                        endTags = "</i>";
                        return true;
                    case "<u>":
                        startTags = "<u>";
                        endTags = "</u>";
                        infoType.m_IsUnderline = true;
                        return true;
                    case "<s>":
                        startTags = "<s>";
                        endTags = "</s>";
                        infoType.m_IsDeleteline = true;
                        return true;
                    default:
                        return false;
                }
            }
            else if (allLen == 2)
            {
                string tags = text.Substring(L_index, 4);
                if (tags == "<sp>")
                {
                    startTags = "<sp>";
                    endTags = "</sp>";
                    infoType.m_IsImage = true;
                    return true;
                }
                else
                    return false;
            }
            else if (allLen > 5)
            {
                string tags = text.Substring(L_index, 6);
                if (tags == "<size=")
                {
                    startTags = text.Substring(L_index, R_index - L_index + 1);
                    endTags = "</size>";
                    infoType.m_IsSize = true;
                    int.TryParse(text.Substring(L_index + 6, R_index - L_index - 6), out infoType.m_Size);
                    return true;
                }
                else if (allLen > 6)
                {
                    string tags2 = text.Substring(L_index, 7);
                    // A color tag must have exactly 15 inner characters: the character right after
                    // '=' is skipped and the next eight are read as hex pairs. <color=#ff8000ff>
                    // gives bytes 255, 128, 0, 255, that is the color (1, 0.502, 0, 1); a pair
                    // that fails to parse becomes 0.
                    if (allLen == 15 && tags2 == "<color=")
                    {
                        startTags = text.Substring(L_index, R_index - L_index + 1);
                        endTags = "</color>";
                        string c16 = text.Substring(L_index + 8, R_index - L_index - 8);
                        byte cr10 = 0;
                        byte cg10 = 0;
                        byte cb10 = 0;
                        byte ca10 = 0;
                        byte.TryParse(c16.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out cr10);
                        byte.TryParse(c16.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out cg10);
                        byte.TryParse(c16.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, null, out cb10);
                        byte.TryParse(c16.Substring(6, 2), System.Globalization.NumberStyles.HexNumber, null, out ca10);
                        infoType.m_IsColor = true;
                        infoType.m_color = new Color(cr10 / 255f, cg10 / 255f, cb10 / 255f, ca10 / 255f);
                        return true;
                    }
                    else if (tags2 == "<event=")
                    {
                        startTags = text.Substring(L_index, R_index - L_index + 1);
                        endTags = "</event>";
                        infoType.m_IsEvent = true;
                        infoType.m_Name = text.Substring(L_index + 7, R_index - L_index - 7);
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Finds the first recognised tag at or after startIndex and reports its '&lt;' and '&gt;'
        /// positions, its texts, its flags and whether it opens (startOrEnd true) or closes. start
        /// and end stay -1 when no tag is left.
        /// </summary>
        void findLR(int startIndex, string text, out int start, out int end, out string startStr, out string endStr, out bool startOrEnd, out InfoType infoType)
        {
            start = -1;
            end = -1;
            startStr = "";
            endStr = "";
            startOrEnd = false;
            infoType = null;

            if (startIndex >= text.Length)
            {
                return;
            }

            // Looks for a '>' first and then the nearest '<' at least two characters before it and
            // not before startIndex, so "<>" and "<x>" are too short to count and an earlier tag's
            // '<' is never taken again. Text that is not a tag makes this recurse past that '>', so
            // the recursion depth grows with the number of stray brackets.
            int R_index = text.IndexOf('>', startIndex);

            if (R_index < 0)
            {
                return;
            }

            if (R_index - 2 < 0)
            {
                findLR(R_index + 1, text, out start, out end, out startStr, out endStr, out startOrEnd, out infoType);
            }
            else
            {
                int L_index = text.LastIndexOf('<', R_index - 2);

                if (L_index < startIndex)
                {
                    findLR(R_index + 1, text, out start, out end, out startStr, out endStr, out startOrEnd, out infoType);
                }
                else
                {
                    // Start tags are tried first. Only when that fails is the same span checked as
                    // a closing tag, and a span that is neither is passed over as plain text.
                    if (!isStartTags(L_index, R_index, text, out startStr, out endStr, out infoType))
                    {
                        if (!isEndTags(L_index, R_index, text, out endStr))
                        {
                            findLR(R_index + 1, text, out start, out end, out startStr, out endStr, out startOrEnd, out infoType);
                            return;
                        }
                        else
                            startOrEnd = false;
                    }
                    else
                        startOrEnd = true;

                    start = L_index;
                    end = R_index;
                }
            }
        }

        /// <summary>
        /// Splits one run, measured at the open size tag's size, into pieces that fit within
        /// m_Width, starting from initWidth already used on the line. A width of -1 marks that the
        /// first character does not fit on the line at all, so the caller has to wrap before it.
        /// </summary>
        List<StringWidth> SplitWidth(string text, float initWidth = 0)
        {
            List<StringWidth> ret_widths = new List<StringWidth>();

            float tmp_width = initWidth;
            CharacterInfo info;
            int fontSize = tagsSize();
            // The font must hold the glyphs at this size before GetCharacterInfo reports their
            // advances, so the whole run is requested first.
            DorsaVelManager.DefaultFont.RequestCharactersInTexture(text, fontSize, FontStyle.Normal);
            int startIndex = 0;
            for (int i = 0; i < text.Length; ++i)
            {
                DorsaVelManager.DefaultFont.GetCharacterInfo(text[i], out info, fontSize);
                // With m_Width 100, initWidth 30 and every glyph 20 wide, abcde is cut before d:
                // the first piece is abc at 90 - 30 = 60, then de at 40. The cut character starts
                // the next piece. initWidth drops to 0 because only the first piece shares a line
                // with earlier content.
                if (tmp_width + info.advance > m_Width)
                {
                    StringWidth _width = new StringWidth();
                    if (i > 0)
                    {
                        _width.m_Str = text.Substring(startIndex, i - startIndex);
                        _width.m_Width = tmp_width - initWidth;
                    }
                    else
                    {
                        _width.m_Width = -1;
                    }
                    ret_widths.Add(_width);
                    startIndex = i;
                    initWidth = 0;
                    tmp_width = 0;
                }

                tmp_width += info.advance;
            }

            // startIndex is still 0 when there was no cut, or when the only cut was the -1 marker
            // at the first character; the whole run then follows as one piece. Empty text returns
            // one empty piece of width 0.
            if (startIndex == 0)
            {
                StringWidth last = new StringWidth();
                last.m_Str = text;
                last.m_Width = tmp_width - initWidth;
                ret_widths.Add(last);
            }
            else if (startIndex < text.Length)
            {
                StringWidth last = new StringWidth();
                last.m_Str = text.Substring(startIndex, text.Length - startIndex);
                last.m_Width = tmp_width - initWidth;
                ret_widths.Add(last);
            }

            return ret_widths;
        }

        /// <summary>
        /// Adds text that comes before any start tag. Each newline-separated part is wrapped from
        /// an empty line, and every resulting piece gets a new line of its own, so this text never
        /// continues an existing line.
        /// </summary>
        void addTextWithLine(string text)
        {
            string[] arr = text.Split('\n');
            int count = arr.Length;
            for (int i = 0; i < count; ++i)
            {
                List<StringWidth> arr_width = SplitWidth(arr[i]);
                for (int j = 0; j < arr_width.Count; ++j)
                {
                    StringLine stringLine = new StringLine();
                    m_stringLines.Add(stringLine);
                    stringLine.m_Width = arr_width[j].m_Width;
                    StringInfo stringInfo = new StringInfo(arr_width[j].m_Str);
                    stringInfo.m_Line = m_stringLines.Count;
                    stringLine.m_StringInfos.Add(stringInfo);
                }
            }
        }

        /// <summary>
        /// True while any &lt;sp&gt; tag is open, meaning the current text is a sprite name rather
        /// than text to draw.
        /// </summary>
        bool isTagsImage()
        {
            int count = m_tagsInfo.Count;
            for (int idx = count - 1; idx >= 0; --idx)
            {
                TagsInfo t = m_tagsInfo[idx];
                if (t.m_IsStart && !t.m_IsMatch)
                {
                    if (t.m_InfoType.m_IsImage)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Name of the most recently opened event tag that is still open, or null outside any
        /// event.
        /// </summary>
        string tagsEvent()
        {
            int count = m_tagsInfo.Count;
            for (int idx = count - 1; idx >= 0; --idx)
            {
                TagsInfo t = m_tagsInfo[idx];
                if (t.m_IsStart && !t.m_IsMatch)
                {
                    if (t.m_InfoType.m_IsEvent)
                    {
                        return t.m_InfoType.m_Name;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The size of the outermost open size tag, which is the one AddTags leaves on the string,
        /// or the base size.
        /// </summary>
        int tagsSize()
        {
            int count = m_tagsInfo.Count;
            for (int idx = 0; idx < count; ++idx)
            {
                TagsInfo t = m_tagsInfo[idx];
                if (t.m_IsStart && !t.m_IsMatch && t.m_InfoType.m_IsSize)
                {
                    return t.m_InfoType.m_Size;
                }
            }

            return m_FontSize;
        }

        /// <summary>
        /// Adds text that follows a tag, continuing the last line, and each newline in it opens a
        /// new line. Inside an open &lt;sp&gt; tag each part is taken as a sprite name and placed
        /// whole, on a new line when its width would pass m_Width. Otherwise the part is wrapped
        /// starting from the width the line already uses, and each piece gets the flags of the open
        /// tags.
        /// </summary>
        void addTextWithSplit(string text)
        {
            string[] arr = text.Split('\n');
            int count = arr.Length;
            int startCount = m_stringLines.Count;
            // string.Split returns at least one part, so this ensures a line to append to when no
            // earlier text created one.
            if (count > 0 && m_stringLines.Count == 0)
            {
                m_stringLines.Add(new StringLine());
            }

            for (int i = 0; i < count; ++i)
            {
                if (i > 0)
                {
                    m_stringLines.Add(new StringLine());
                }
                var line = m_stringLines[m_stringLines.Count - 1];
                if (isTagsImage())
                {
                    string imageName = arr[i];
                    float w = DorsaVelManager.GetImageWidth(imageName);
                    if (line.m_Width + w > m_Width)
                    {
                        StringLine stringLine = new StringLine();
                        stringLine.m_Width = w;
                        m_stringLines.Add(stringLine);
                    }
                    else
                    {
                        line.m_Width += w;
                    }
                    StringInfo stringInfo = new StringInfo(imageName);
                    stringInfo.m_Line = m_stringLines.Count;
                    stringInfo.m_InfoType.m_IsImage = true;
                    // A sprite inside an event tag takes that event's name, so Get with it returns
                    // the sprite with the event's other pieces. Open size or color tags are not
                    // applied to sprites.
                    var tags_event = tagsEvent();
                    if (!string.IsNullOrEmpty(tags_event))
                    {
                        stringInfo.m_InfoType.m_IsEvent = true;
                        stringInfo.m_InfoType.m_Name = tags_event;
                    }
                    m_stringLines[m_stringLines.Count - 1].m_StringInfos.Add(stringInfo);
                }
                else
                {
                    List<StringWidth> arr_width = SplitWidth(arr[i], line.m_Width);
                    for (int j = 0; j < arr_width.Count; ++j)
                    {
                        if (j > 0)
                        {
                            m_stringLines.Add(new StringLine());
                        }
                        line = m_stringLines[m_stringLines.Count - 1];
                        StringWidth sW = arr_width[j];

                        if (sW.m_Width == -1 || line.m_Width + sW.m_Width > m_Width)
                        {
                            StringLine stringLine = new StringLine();
                            stringLine.m_Width = sW.m_Width;
                        }
                        else
                        {
                            line.m_Width += sW.m_Width;
                        }

                        // A -1 piece carries no text. Skipping it lets the next piece, whose j > 0
                        // step opens a new line, start the wrapped text.
                        if (sW.m_Width == -1)
                        {
                            continue;
                        }

                        StringInfo stringInfo = new StringInfo(sW.m_Str);
                        stringInfo.m_Line = m_stringLines.Count;
                        m_stringLines[m_stringLines.Count - 1].m_StringInfos.Add(stringInfo);

                        // Applies each still-open start tag, innermost first, as AddTags expects.
                        int tCount = m_tagsInfo.Count;
                        for (int idx = tCount - 1; idx >= 0; --idx)
                        {
                            TagsInfo t = m_tagsInfo[idx];
                            if (t.m_IsStart && !t.m_IsMatch)
                            {
                                stringInfo.AddTags(t);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the markup into m_stringLines while recording every tag in m_tagsInfo. Text
        /// between two tags is added before the second tag is recorded, so it carries the flags of
        /// the tags open at that point. For ab&lt;u&gt;cd&lt;/u&gt;ef: &lt;u&gt; is at 2..4, so ab
        /// goes through addTextWithLine. &lt;/u&gt; is at 7..10, so cd is added with underline set,
        /// then &lt;u&gt; is marked matched. With no tag left, ef after index 10 is added with no
        /// flags.
        /// </summary>
        void splitString(string text)
        {
            int textLen = text.Length;
            m_tagsInfo.Clear();
            m_stringLines.Clear();

            int start, end;
            string startStr, endStr;
            bool startOrEnd;
            InfoType infoType;
            start = end = -1;
            startStr = endStr = "";
            startOrEnd = false;
            infoType = null;
            findLR(0, text, out start, out end, out startStr, out endStr, out startOrEnd, out infoType);

            // With no tag at all, or when the first tag found is a closing one, the whole string
            // is laid out as plain wrapped text and no tag is interpreted.
            if (start == -1 || end == -1 || !startOrEnd)
            {
                addTextWithLine(text);
                return;
            }
            else if (start > 0)
            {
                addTextWithLine(text.Substring(0, start));
            }

            m_tagsInfo.Add(new TagsInfo(startStr, endStr, start, end, startOrEnd, infoType));
            while (true)
            {
                findLR(end + 1, text, out start, out end, out startStr, out endStr, out startOrEnd, out infoType);

                // end
                if (end < 0)
                {
                    var lastEnd = m_tagsInfo[m_tagsInfo.Count - 1].m_EndIndex;
                    if (text.Length - 1 > lastEnd)
                    {
                        addTextWithSplit(text.Substring(lastEnd + 1, text.Length - lastEnd - 1));
                    }
                    break;
                }

                if (m_tagsInfo.Count > 0)
                {
                    var lastEnd = m_tagsInfo[m_tagsInfo.Count - 1].m_EndIndex;
                    // Adjacent tags, as in <b><i>, leave no text between them, so nothing is
                    // added.
                    if (start - lastEnd > 1)
                    {
                        addTextWithSplit(text.Substring(lastEnd + 1, start - lastEnd - 1));
                    }
                }
                m_tagsInfo.Add(new TagsInfo(startStr, endStr, start, end, startOrEnd, infoType));

                // A closing tag marks only the most recently opened start tag with the same end
                // text. A closing tag with nothing to close is still recorded but changes no
                // flags. Start tags never closed stay in effect to the end of the text.
                if (!startOrEnd)
                {
                    int tCount = m_tagsInfo.Count;
                    for (int idx = tCount - 1; idx >= 0; --idx)
                    {
                        TagsInfo t = m_tagsInfo[idx];
                        if (t.m_IsStart && !t.m_IsMatch)
                        {
                            if (t.m_EndTags == endStr)
                            {
                                t.m_IsMatch = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advanced by each InfoType construction; nothing in this class resets it, so child names
        /// do not repeat across texts or passes.
        /// </summary>
        public static int GlobalIndex = 1;

        /// <summary>
        /// Creates one child per piece, placing pieces left to right from the top-left corner and
        /// rows downward. With more than one line the measured width starts at Width, since wrapped
        /// text is taken to fill the box; a single line measures to its own width.
        /// </summary>
        void createDetail()
        {
            m_RealWidth = 0;
            m_RealHeight = 0;
            int lineCount = m_stringLines.Count;
            float curY = 0;

            if (lineCount > 1)
                m_RealWidth = this.Width;

            for (int i = 0; i < lineCount; ++i)
            {
                StringLine sl = m_stringLines[i];
                if (sl.m_Width > m_RealWidth)
                    m_RealWidth = sl.m_Width;

                int cCount = sl.m_StringInfos.Count;
                float maxHeight = 0;
                float curX = 0;
                for (int j = 0; j < cCount; ++j)
                {
                    StringInfo si = sl.m_StringInfos[j];
                    InfoType it = si.m_InfoType;
                    if (it.m_IsImage)
                    {
                        // Sprites get their native size from SpriteNameAutoScale. The top-left
                        // pivot and anchors make LocalPosition place their corner at the pen
                        // position.
                        DorsaVelImage image = DorsaVelManager.CreateImage(this, it.m_Name);
                        image.SpriteNameAutoScale = si.m_Str;
                        if (image != null)
                        {
                            image.Pivot = new Vector2(0, 1);
                            image.AnchorMin = new Vector2(0, 1);
                            image.AnchorMax = new Vector2(0, 1);
                            if (image.SizeDelta.y > maxHeight)
                                maxHeight = image.SizeDelta.y;
                            image.LocalPosition = new Vector2(curX, curY);
                            curX += image.SizeDelta.x;

                            List<DorsaVelGraphic> childs;
                            if (!m_childs.TryGetValue(it.m_Name, out childs))
                            {
                                childs = new List<DorsaVelGraphic>();
                                m_childs.Add(it.m_Name, childs);
                            }
                            childs.Add(image);
                        }
                    }
                    else
                    {
                        DorsaVelText text = DorsaVelManager.CreateText(this, it.m_Name);
                        text.SupportRichText = true;
                        text.Font = DorsaVelManager.DefaultFont;
                        text.FontSize = it.m_IsSize ? it.m_Size : m_FontSize;
                        text.Text = si.m_Str;
                        // The base color is set only when no color tag applies. A tagged color is
                        // assigned after measuring and before the line bar copies the text color.
                        if (!it.m_IsColor)
                            text.Color = m_Color;
                        text.Alignment = TextAnchor.UpperLeft;
                        text.Pivot = new Vector2(0, 1);
                        text.AnchorMin = new Vector2(0, 1);
                        text.AnchorMax = new Vector2(0, 1);
                        text.LocalPosition = new Vector2(curX, curY);

                        List<DorsaVelGraphic> childs;
                        if (!m_childs.TryGetValue(it.m_Name, out childs))
                        {
                            childs = new List<DorsaVelGraphic>();
                            m_childs.Add(it.m_Name, childs);
                        }
                        childs.Add(text);
                        // The height of the first generated line sets both the row height and the
                        // event hit height, measured at the size tag's size when there is one.
                        var generationSettings = text.GetGenerationSettings(text.SizeDelta);
                        text.CachedTextGenerator.Populate(si.m_Str, generationSettings);
                        var cachedText = text.CachedTextGenerator;
                        var uiLineInfo = cachedText.GetLinesArray()[0];
                        int height = uiLineInfo.height;

                        // Pieces advance by their preferred width plus one unit of spacing.
                        curX += text.PreferredWidth + 1;
                        if (height > maxHeight)
                            maxHeight = height;

                        if (it.m_IsEvent)
                            text.SetEventHeight(height);

                        if (it.m_IsColor)
                            text.Color = it.m_color;

                        // Underline and strike-out add an image named line under the text child.
                        // It sits at y 0 for strike-out and half the text's height down for
                        // underline, and its height is a tenth of the line height. Its width runs
                        // from the first character's cursor to the right edge of the last
                        // character: cursors at 0 and 40 with a last width of 10 give a 50-wide
                        // bar.
                        if (it.m_IsUnderline || it.m_IsDeleteline)
                        {
                            text.SetSizeFitter(true, true);
                            int strLen = cachedText.characterCount;
                            if (strLen > 0)
                            {
                                UICharInfo[] infos = cachedText.GetCharactersArray();
                                float addHeight = 0;
                                if (it.m_IsUnderline)
                                    addHeight = text.SizeDelta.y / -2;

                                DorsaVelImage img_line = DorsaVelManager.CreateImage(text, "line");
                                img_line.SpriteName = m_UnderlineSp;
                                img_line.Color = text.Color;
                                img_line.LocalPosition = new Vector2(0, addHeight);
                                img_line.SizeDelta = new Vector2(Mathf.Abs(infos[0].cursorPos.x - infos[strLen - 1].cursorPos.x - infos[strLen - 1].charWidth), height / 10f);
                            }
                        }
                    }
                }

                // Rows step down by LineSpace times the tallest piece: a 24-high row with
                // LineSpace 1.5 moves the pen down 36. m_RealHeight ends as the total drop.
                curY -= m_LineSpace * maxHeight;
            }
            m_RealHeight = Mathf.Abs(curY);
        }

        /// <summary>
        /// The rect is first reset to the full Width by Height, so a pass never starts from a size
        /// an earlier pass shrank it to. After layout it shrinks to the measured content in each
        /// direction but never grows past the box. The parse lists are then emptied, since only
        /// m_childs is needed afterwards.
        /// </summary>
        void doAnalysis(string text)
        {
            CachedTran.sizeDelta = new Vector2(Width, Height);
            DestroyChilds();
            splitString(text);
            createDetail();
            if (m_RealHeight < this.Height)
                CachedTran.sizeDelta = new Vector2(SizeDelta.x, m_RealHeight);
            if (m_RealWidth < this.Width)
                CachedTran.sizeDelta = new Vector2(m_RealWidth, SizeDelta.y);

            m_tagsInfo.Clear();
            m_stringLines.Clear();
        }

        /// <summary>
        /// Returns every graphic created under a name in the last layout pass, or null when no
        /// child has that name. An event name returns the pieces laid out with it.
        /// </summary>
        public List<DorsaVelGraphic> Get(string name)
        {
            List<DorsaVelGraphic> ret = null;
            m_childs.TryGetValue(name, out ret);
            return ret;
        }

        /// <summary>
        /// Clearing the map along with the children keeps Get from returning objects destroyed by
        /// this pass.
        /// </summary>
        void DestroyChilds()
        {
            DestroyChildren();
            m_childs.Clear();
        }
    }
}
