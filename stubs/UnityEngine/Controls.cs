// Stand-in for the Unity engine's UI module (not Unity's code): scroll views, scrollbars, input
// fields and the layout components this project calls, as plain state that keeps what is set.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        URL,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress,
    }
}

namespace UnityEngine.UI
{
    public class RectMask2D : UIBehaviour
    {
    }

    public class LayoutElement : UIBehaviour
    {
    }

    /// <summary>
    /// Empty in this stub. Unity's layout groups position and size their children; here nothing
    /// arranges them.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize,
        }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Applies the object's ContentSizeFitter with its layout element's sizes.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            // Unity rebuilds the whole layout tree under the root, running layout groups and
            // combining every layout element by priority. This stub only resizes the root from its
            // own ContentSizeFitter and the one ILayoutElement that GetComponent returns.
            ContentSizeFitter fitter = layoutRoot.GetComponent<ContentSizeFitter>();
            ILayoutElement element = layoutRoot.GetComponent<ILayoutElement>();
            if (fitter == null || element == null)
            {
                return;
            }
            Vector2 size = layoutRoot.sizeDelta;
            if (fitter.horizontalFit != ContentSizeFitter.FitMode.Unconstrained)
            {
                size.x = fitter.horizontalFit == ContentSizeFitter.FitMode.MinSize ? element.minWidth : element.preferredWidth;
            }
            if (fitter.verticalFit != ContentSizeFitter.FitMode.Unconstrained)
            {
                size.y = fitter.verticalFit == ContentSizeFitter.FitMode.MinSize ? element.minHeight : element.preferredHeight;
            }
            layoutRoot.sizeDelta = size;
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom,
        }

        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        float m_Value;
        [SerializeField]
        float m_Size = 0.2f;
        [SerializeField]
        int m_NumberOfSteps;
        [SerializeField]
        Direction m_Direction;
        ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_NumberOfSteps > 1)
                {
                    v = Mathf.RoundToInt(v * (m_NumberOfSteps - 1)) / (float)(m_NumberOfSteps - 1);
                }
                if (v != m_Value)
                {
                    m_Value = v;
                    m_OnValueChanged.Invoke(v);
                }
            }
        }

        /// <summary>
        /// includeRectLayouts is ignored here. In Unity, passing true also flips the RectTransform
        /// layout along the changed axis.
        /// </summary>
        public void SetDirection(Direction direction, bool includeRectLayouts) { m_Direction = direction; }
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void GraphicUpdateComplete() { }
        public virtual void LayoutComplete() { }
    }

    /// <summary>Moves its content by the drag deltas on its enabled axes.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, ILayoutElement
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        public enum ScrollbarVisibility
        {
            Permanent,
            AutoHide,
            AutoHideAndExpandViewport,
        }

        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        RectTransform m_Content;
        [SerializeField]
        bool m_Horizontal = true;
        [SerializeField]
        bool m_Vertical = true;
        [SerializeField]
        Scrollbar m_HorizontalScrollbar;
        [SerializeField]
        Scrollbar m_VerticalScrollbar;
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public float horizontalScrollbarSpacing { get; set; }
        public float verticalScrollbarSpacing { get; set; }
        public Vector2 velocity { get; set; }
        /// <summary>
        /// In Unity these normalized positions are computed from the content and viewport bounds,
        /// and setting them moves the content. Here they are plain stored values that neither read
        /// nor move the content.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }

        public virtual float minWidth { get { return -1; } }
        public virtual float preferredWidth { get { return -1; } }
        public virtual float flexibleWidth { get { return -1; } }
        public virtual float minHeight { get { return -1; } }
        public virtual float preferredHeight { get { return -1; } }
        public virtual float flexibleHeight { get { return -1; } }
        public virtual int layoutPriority { get { return -1; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void GraphicUpdateComplete() { }
        public virtual void LayoutComplete() { }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Unity converts the pointer into the content's local space and applies movementType,
        /// elasticity and inertia. This stub adds the raw screen delta with no clamping, and the
        /// movement settings are stored but unused.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null)
            {
                return;
            }
            Vector2 delta = eventData.delta;
            m_Content.anchoredPosition += new Vector2(m_Horizontal ? delta.x : 0, m_Vertical ? delta.y : 0);
            m_OnValueChanged.Invoke(m_Content.anchoredPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    /// <summary>Keeps its text and shows it in its text component.</summary>
    public class InputField : Selectable, ILayoutElement
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        Text m_TextComponent;
        [SerializeField]
        Graphic m_Placeholder;
        [SerializeField]
        string m_Text = "";
        [SerializeField]
        LineType m_LineType;
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnValidateInput onValidateInput { get; set; }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public bool multiLine { get { return m_LineType != LineType.SingleLine; } }
        /// <summary>
        /// Setting contentType in Unity also sets lineType, inputType, keyboardType and
        /// characterValidation to match. Here it is a plain property that changes nothing else.
        /// </summary>
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public int characterLimit { get; set; }
        public int caretWidth { get; set; } = 1;
        public bool customCaretColor { get; set; }
        public Color caretColor { get; set; } = new Color(0, 0, 0, 1);
        public float caretBlinkRate { get; set; } = 0.85f;
        public bool shouldHideMobileInput { get; set; }
        public Color selectionColor { get; set; } = Color.white;
        public char asteriskChar { get; set; } = '*';
        public bool readOnly { get; set; }
        public int selectionFocusPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int caretPosition { get; set; }
        public bool wasCanceled { get; private set; }
        public bool isFocused { get; private set; }
        public virtual float minWidth { get { return 0; } }
        public virtual float preferredWidth { get { return m_TextComponent == null ? 0 : m_TextComponent.preferredWidth; } }
        public virtual float flexibleWidth { get { return -1; } }
        public virtual float minHeight { get { return 0; } }
        public virtual float preferredHeight { get { return m_TextComponent == null ? 0 : m_TextComponent.preferredHeight; } }
        public virtual float flexibleHeight { get { return -1; } }
        public virtual int layoutPriority { get { return 1; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (v != m_Text)
                {
                    m_Text = v;
                    ForceLabelUpdate();
                    m_OnValueChanged.Invoke(v);
                }
            }
        }

        public void ForceLabelUpdate()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = m_Text.Length == 0;
            }
        }

        /// <summary>
        /// In Unity the field only becomes focused on the next update. This stub sets isFocused at
        /// once and opens no keyboard.
        /// </summary>
        public void ActivateInputField() { isFocused = true; }

        public void DeactivateInputField()
        {
            if (isFocused)
            {
                isFocused = false;
                m_OnEndEdit.Invoke(m_Text);
            }
        }

        public void MoveTextEnd(bool shift)
        {
            caretPosition = selectionFocusPosition = m_Text.Length;
            if (!shift)
            {
                selectionAnchorPosition = caretPosition;
            }
        }

        public void MoveTextStart(bool shift)
        {
            caretPosition = selectionFocusPosition = 0;
            if (!shift)
            {
                selectionAnchorPosition = 0;
            }
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void GraphicUpdateComplete() { }
        public virtual void LayoutComplete() { }
    }
}
