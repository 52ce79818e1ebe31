/*
 * Presents a Unity InputField through the DorsaVel widget hierarchy, so callers can set up and
 * drive text entry without touching the Unity component. Each property and method passes straight
 * through to the serialized InputField. The layout members replace the base widget's answers with
 * the InputField's own, so layout groups size this widget by its input. The two DorsaVelText
 * references are only handed back to callers, and nothing here connects them to the InputField.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    /// <summary>
    /// Wraps a UnityEngine.UI InputField so callers work through the DorsaVel widget type; every member
    /// forwards to m_InputField, which must be assigned in the inspector or each access throws.
    /// </summary>
    public class DorsaVelInput : DorsaVelImage
    {
        [SerializeField]
        InputField m_InputField;
        /// <summary>
        /// This field and m_PlaceholderWidget are only returned by their getters. This class never
        /// passes them to m_InputField, so they match the InputField's text and placeholder
        /// components only if the inspector sets them up that way.
        /// </summary>
        [SerializeField]
        DorsaVelText m_TextWidget;
        [SerializeField]
        DorsaVelText m_PlaceholderWidget;

        internal InputField _InputField { get { return m_InputField; } }
        public DorsaVelText TextWidget { get { return m_TextWidget; } }
        public DorsaVelText PlaceholderWidget { get { return m_PlaceholderWidget; } }
        /// <summary>
        /// Runs the base handling first, then empties the field so a reused widget starts blank.
        /// The InputField text setter raises onValueChanged with an empty string when the old text
        /// was not already empty.
        /// </summary>
        internal override void OnToMoudleResources()
        {
            base.OnToMoudleResources();
            m_InputField.text = "";
        }


        #region Comp

        public InputField.LineType LineType
        {
            get { return m_InputField.lineType; }
            set { m_InputField.lineType = value; }
        }
        /// <summary>
        /// Setting any content type other than Custom makes the InputField rewrite line type, input
        /// type, keyboard type and character validation to match. Setting any of those afterwards
        /// switches the content type back to Custom.
        /// </summary>
        public InputField.ContentType ContentType
        {
            get { return m_InputField.contentType; }
            set { m_InputField.contentType =value; }
        }
        /// <summary>
        /// Zero means no limit.
        /// </summary>
        public int CharacterLimit
        {
            get { return m_InputField.characterLimit; }
            set { m_InputField.characterLimit = value; }
        }
        /// <summary>
        /// The delegate receives each typed character with the current text and the insertion
        /// index. It returns the character to insert, or '\0' to drop it.
        /// </summary>
        public InputField.OnValidateInput OnValidateInput
        {
            get { return m_InputField.onValidateInput; }
            set { m_InputField.onValidateInput =  value; }
        }
        /// <summary>
        /// Assigning replaces the whole event object, so listeners added to the previous one stop
        /// being called; add listeners to the object the getter returns to keep existing ones.
        /// </summary>
        public InputField.OnChangeEvent OnValueChanged
        {
            get { return m_InputField.onValueChanged; }
            set { m_InputField.onValueChanged = value; }
        }
        public InputField.SubmitEvent OnEndEdit
        {
            get { return m_InputField.onEndEdit; }
            set { m_InputField.onEndEdit = value; }
        }
        public int CaretWidth
        {
            get { return m_InputField.caretWidth; }
            set { m_InputField.caretWidth = value; }
        }
        public bool CustomCaretColor
        {
            get { return m_InputField.customCaretColor; }
            set { m_InputField.customCaretColor = value; }
        }
        /// <summary>
        /// Used only when CustomCaretColor is true; otherwise the caret takes the text color.
        /// </summary>
        public Color CaretColor
        {
            get { return m_InputField.caretColor; }
            set { m_InputField.caretColor = value; }
        }
        public InputField.InputType InputType
        {
            get { return m_InputField.inputType; }
            set { m_InputField.inputType = value; }
        }
        public float CaretBlinkRate
        {
            get { return m_InputField.caretBlinkRate; }
            set { m_InputField.caretBlinkRate = value; }
        }
        public bool ShouldHideMobileInput
        {
            get { return m_InputField.shouldHideMobileInput; }
            set { m_InputField.shouldHideMobileInput = value; }
        }
        public Color SelectionColor
        {
            get { return m_InputField.selectionColor; }
            set { m_InputField.selectionColor = value; }
        }
        public TouchScreenKeyboardType KeyboardType
        {
            get { return m_InputField.keyboardType; }
            set { m_InputField.keyboardType = value; }
        }
        /// <summary>
        /// Shown in place of each character when InputType is Password.
        /// </summary>
        public char AsteriskChar
        {
            get { return m_InputField.asteriskChar; }
            set { m_InputField.asteriskChar = value; }
        }
        public bool ReadOnly
        {
            get { return m_InputField.readOnly; }
            set { m_InputField.readOnly = value; }
        }
        public override int LayoutPriority
        {
            get { return m_InputField.layoutPriority; }
        }
        public override float FlexibleHeight
        {
            get { return m_InputField.flexibleHeight; }
        }
        public override float PreferredHeight
        {
            get { return m_InputField.preferredHeight; }
        }
        public override float MinHeight
        {
            get { return m_InputField.minHeight; }
        }
        public override float FlexibleWidth
        {
            get { return m_InputField.flexibleWidth; }
        }
        public override float PreferredWidth
        {
            get { return m_InputField.preferredWidth; }
        }
        public InputField.CharacterValidation CharacterValidation
        {
            get { return m_InputField.characterValidation; }
            set { m_InputField.characterValidation = value; }
        }
        /// <summary>
        /// Focus is the moving end of the selection and anchor is the fixed end; when both hold the
        /// same index there is no selection, only a caret.
        /// </summary>
        public int SelectionFocusPosition
        {
            get { return m_InputField.selectionFocusPosition; }
            set { m_InputField.selectionFocusPosition = value; }
        }
        public override float MinWidth
        {
            get { return m_InputField.minWidth; }
        }
        public int SelectionAnchorPosition
        {
            get { return m_InputField.selectionAnchorPosition; }
            set { m_InputField.selectionAnchorPosition = value; }
        }
        /// <summary>
        /// Setting the caret moves both anchor and focus to the given index, which collapses any
        /// selection.
        /// </summary>
        public int CaretPosition
        {
            get { return m_InputField.caretPosition; }
            set { m_InputField.caretPosition = value; }
        }
        /// <summary>
        /// True after editing was ended with the cancel key, which also restores the text from
        /// before editing began.
        /// </summary>
        public bool WasCanceled
        {
            get { return m_InputField.wasCanceled; }
        }
        public string Text
        {
            get { return m_InputField.text; }
            set { m_InputField.text = value; }
        }
        public bool MultiLine
        {
            get { return m_InputField.multiLine; }
        }
        public bool IsFocused
        {
            get { return m_InputField.isFocused; }
        }
        /// <summary>
        /// The InputField applies focus on its next update, so IsFocused can still read false right
        /// after this call.
        /// </summary>
        public void ActivateInputField()
        {
            m_InputField.ActivateInputField();
        }
        /// <summary>
        /// These two layout passes let the InputField recompute the values that the size overrides
        /// above return.
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            m_InputField.CalculateLayoutInputHorizontal();
        }
        public override void CalculateLayoutInputVertical()
        {
            m_InputField.CalculateLayoutInputVertical();
        }
        public void DeactivateInputField()
        {
            m_InputField.DeactivateInputField();
        }
        /// <summary>
        /// Rebuilds the displayed label from Text at once instead of waiting for the next update.
        /// </summary>
        public void ForceLabelUpdate()
        {
            m_InputField.ForceLabelUpdate();
        }
        public override void GraphicUpdateComplete()
        {
            m_InputField.GraphicUpdateComplete();
        }
        public override void LayoutComplete()
        {
            m_InputField.LayoutComplete();
        }
        /// <summary>
        /// With shift true the selection is extended to the end; otherwise the caret jumps there
        /// and the selection is cleared.
        /// </summary>
        public void MoveTextEnd(bool shift)
        {
             m_InputField.MoveTextEnd(shift);
        }
        public void MoveTextStart(bool shift)
        {
             m_InputField.MoveTextStart(shift);
        }

        #endregion
    }

}
