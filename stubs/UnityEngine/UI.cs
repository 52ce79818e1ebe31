// Stand-in for the Unity engine's UI module (not Unity's code), written from this project's
// callers. Graphics keep their state and build a mesh when rebuilt; controls keep what is set.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout,
        Layout,
        PostLayout,
        PreRender,
        LatePreRender,
        MaxUpdateValue,
    }

    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    public abstract class Graphic : UIBehaviour
    {
        static readonly Texture s_WhiteTexture = new Texture { name = "white" };
        [SerializeField]
        Color m_Color = Color.white;
        [SerializeField]
        Material m_Material;
        [SerializeField]
        bool m_RaycastTarget = true;
        readonly UnityEvent m_LayoutDirty = new UnityEvent();
        readonly UnityEvent m_MaterialDirty = new UnityEvent();
        readonly UnityEvent m_VerticesDirty = new UnityEvent();

        public static Material defaultGraphicMaterial { get { return Material.Default; } }
        public Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; SetMaterialDirty(); } }
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return s_WhiteTexture; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public int depth { get { return EnginePlayer.InHierarchyOrder().IndexOf(gameObject); } }

        internal Camera EventCamera
        {
            get
            {
                Canvas c = canvas;
                c = c != null ? c.rootCanvas : null;
                return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty() { m_LayoutDirty.Invoke(); }
        public virtual void SetVerticesDirty() { m_VerticesDirty.Invoke(); }
        public virtual void SetMaterialDirty() { m_MaterialDirty.Invoke(); }
        public void RegisterDirtyLayoutCallback(UnityAction action) { m_LayoutDirty.AddListener(action); }
        public void RegisterDirtyMaterialCallback(UnityAction action) { m_MaterialDirty.AddListener(action); }
        public void RegisterDirtyVerticesCallback(UnityAction action) { m_VerticesDirty.AddListener(action); }
        public void UnregisterDirtyLayoutCallback(UnityAction action) { m_LayoutDirty.RemoveListener(action); }
        public void UnregisterDirtyMaterialCallback(UnityAction action) { m_MaterialDirty.RemoveListener(action); }
        public void UnregisterDirtyVerticesCallback(UnityAction action) { m_VerticesDirty.RemoveListener(action); }

        /// <summary>At PreRender the mesh is built: OnPopulateMesh, then each mesh effect on the
        /// object.</summary>
        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update == CanvasUpdate.PreRender)
            {
                UpdateGeometry();
                UpdateMaterial();
            }
        }

        protected virtual void UpdateGeometry()
        {
            VertexHelper vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (BaseMeshEffect effect in GetComponentsInChildren<BaseMeshEffect>(true))
            {
                if (effect.gameObject == gameObject)
                {
                    effect.ModifyMesh(vh);
                }
            }
            Mesh mesh = new Mesh();
            vh.FillMesh(mesh);
            canvasRenderer.SetMesh(mesh);
        }

        /// <summary>
        /// Empty here; Unity hands the material and main texture to the CanvasRenderer at this
        /// step.
        /// </summary>
        protected virtual void UpdateMaterial()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            UIVertex[] quad = new UIVertex[4];
            quad[0].position = new Vector3(r.x, r.y + r.height);
            quad[1].position = new Vector3(r.x + r.width, r.y + r.height);
            quad[2].position = new Vector3(r.x + r.width, r.y);
            quad[3].position = new Vector3(r.x, r.y);
            for (int i = 0; i < 4; i++)
            {
                quad[i].color = m_Color;
            }
            vh.AddUIVertexQuad(quad);
        }

        /// <summary>
        /// Sets the alpha at once and ignores duration and ignoreTimeScale; Unity tweens the
        /// CanvasRenderer's alpha over time and leaves the graphic's color as it was.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = m_Color;
            c.a = alpha;
            m_Color = c;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        /// <summary>
        /// Applies the colour at once without tweening, and changes the graphic's own color, where
        /// Unity tweens the CanvasRenderer's colour instead.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            m_Color = new Color(useRGB ? targetColor.r : m_Color.r, useRGB ? targetColor.g : m_Color.g, useRGB ? targetColor.b : m_Color.b, useAlpha ? targetColor.a : m_Color.a);
        }

        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }
        public Vector2 PixelAdjustPoint(Vector2 point) { return point; }
        public virtual void GraphicUpdateComplete() { }
        public virtual void LayoutComplete() { }

        /// <summary>
        /// Tests the rect only here; in Unity the raycaster does the rect test, while
        /// Graphic.Raycast checks raycast filters and canvas groups up the hierarchy.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public class CullStateChangedEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        bool m_Maskable = true;
        bool m_Culled;
        CullStateChangedEvent m_OnCullStateChanged = new CullStateChangedEvent();

        public CullStateChangedEvent onCullStateChanged { get { return m_OnCullStateChanged; } set { m_OnCullStateChanged = value; } }
        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
        public Rect ClipRect { get; private set; }

        public virtual Material GetModifiedMaterial(Material baseMaterial) { return baseMaterial; }

        public virtual void Cull(Rect clipRect, bool validRect)
        {
            // Here an invalid rect never culls, and a graphic is kept only when its rect's min or
            // max corner lies inside clipRect; Unity culls on an invalid rect and otherwise keeps
            // any overlap with the clip rect.
            bool cull = validRect && !(clipRect.Contains(rectTransform.rect.min) || clipRect.Contains(rectTransform.rect.max));
            if (cull != m_Culled)
            {
                m_Culled = cull;
                m_OnCullStateChanged.Invoke(cull);
            }
        }

        public virtual void SetClipRect(Rect clipRect, bool validRect) { ClipRect = validRect ? clipRect : new Rect(); }
        public virtual void RecalculateClipping() { }
        public virtual void RecalculateMasking() { }
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled,
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360,
        }

        [SerializeField]
        Sprite m_Sprite;
        [SerializeField]
        Type m_Type;
        [SerializeField]
        float m_FillAmount = 1f;

        public static Material defaultETC1GraphicMaterial { get { return Material.Default; } }
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get; set; }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillCenter { get; set; } = true;
        public bool fillClockwise { get; set; } = true;
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
        public bool hasBorder { get { return false; } }
        public float pixelsPerUnit { get { return 1f; } }
        /// <summary>
        /// Image adds no mesh of its own here: it draws the plain rect quad whatever its sprite,
        /// type or fill, and reports zero preferred size, where Unity sizes from the sprite.
        /// </summary>
        public virtual float minWidth { get { return 0; } }
        public virtual float preferredWidth { get { return 0; } }
        public virtual float flexibleWidth { get { return -1; } }
        public virtual float minHeight { get { return 0; } }
        public virtual float preferredHeight { get { return 0; } }
        public virtual float flexibleHeight { get { return -1; } }
        public virtual int layoutPriority { get { return 0; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        /// <summary>
        /// Always true here; Unity tests the sprite's alpha at that point against
        /// alphaHitTestMinimumThreshold.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) { return true; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; SetAllDirty(); } }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture { get { return m_Texture; } }

        /// <summary>Sizes the rect to the texture's size times uvRect's size.</summary>
        public void SetNativeSize()
        {
            if (m_Texture != null)
            {
                rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
            }
        }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField]
        string m_Text = "";
        [SerializeField]
        Font m_Font;
        [SerializeField]
        int m_FontSize = 14;
        [SerializeField]
        TextAnchor m_Alignment;
        [SerializeField]
        bool m_RichText = true;
        [SerializeField]
        float m_LineSpacing = 1f;
        TextGenerator m_Generator;
        TextGenerator m_LayoutGenerator;
        internal string m_Shown;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }
        /// <summary>
        /// These setters only store the value; Unity's mark the text dirty so it rebuilds.
        /// </summary>
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public bool alignByGeometry { get; set; }
        public FontStyle fontStyle { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
        public int resizeTextMinSize { get; set; } = 10;
        public float pixelsPerUnit { get { return 1f; } }
        public override Texture mainTexture { get { return m_Font == null ? null : base.mainTexture; } }
        public TextGenerator cachedTextGenerator { get { return m_Generator ?? (m_Generator = new TextGenerator()); } }
        public TextGenerator cachedTextGeneratorForLayout { get { return m_LayoutGenerator ?? (m_LayoutGenerator = new TextGenerator()); } }
        public virtual float minWidth { get { return 0; } }
        public virtual float preferredWidth { get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); } }
        public virtual float flexibleWidth { get { return -1; } }
        public virtual float minHeight { get { return 0; } }
        public virtual float preferredHeight { get { return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(Vector2.zero)); } }
        public virtual float flexibleHeight { get { return -1; } }
        public virtual int layoutPriority { get { return 0; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public void FontTextureChanged() { SetAllDirty(); }

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            int a = (int)anchor;
            return new Vector2((a % 3) / 2f, 1 - (a / 3) / 2f);
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                font = m_Font,
                fontSize = m_FontSize,
                lineSpacing = m_LineSpacing,
                richText = m_RichText,
                textAnchor = m_Alignment,
                generationExtents = extents,
                pivot = rectTransform.pivot,
                fontStyle = fontStyle,
                horizontalOverflow = horizontalOverflow,
                verticalOverflow = verticalOverflow,
                color = color,
            };
        }

        /// <summary>
        /// Builds quads even when no font is set; Unity's Text emits nothing then.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            TextGenerator generator = cachedTextGenerator;
            generator.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size));
            UIVertex[] quad = new UIVertex[4];
            for (int i = 0; i + 3 < generator.verts.Count; i += 4)
            {
                for (int j = 0; j < 4; j++)
                {
                    quad[j] = generator.verts[i + j];
                }
                toFill.AddUIVertexQuad(quad);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>
        /// Invokes onClick for any click; Unity's Button only reacts to the left button while it is
        /// active and interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom,
        }

        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        float m_MinValue;
        [SerializeField]
        float m_MaxValue = 1f;
        [SerializeField]
        bool m_WholeNumbers;
        [SerializeField]
        float m_Value;
        [SerializeField]
        Direction m_Direction;
        [SerializeField]
        RectTransform m_HandleRect;
        SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; this.value = m_Value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_WholeNumbers)
                {
                    v = Mathf.RoundToInt(v);
                }
                if (v != m_Value)
                {
                    m_Value = v;
                    m_OnValueChanged.Invoke(v);
                }
            }
        }

        public float normalizedValue
        {
            get { return m_MaxValue == m_MinValue ? 0 : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue); }
            set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * value; }
        }

        /// <summary>
        /// Only stores the direction; includeRectLayouts is ignored, while Unity flips the child
        /// rect layouts when it is true.
        /// </summary>
        public void SetDirection(Direction direction, bool includeRectLayouts) { m_Direction = direction; }
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void GraphicUpdateComplete() { }
        public virtual void LayoutComplete() { }
    }
}
