/*
 * Lets DorsaVel graphics take part in Unity masking and rect clipping by forwarding each member to
 * the MaskableGraphic that a subclass returns.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    /// <summary>
    /// Base for DorsaVel graphics that take part in masking and rect clipping; subclasses supply the
    /// Unity component that does the work.
    /// </summary>
    public abstract class DorsaVelMaskableGraphic : DorsaVelGraphic
    {
        /// <summary>
        /// Every member reads this property, so it must return a live component; a null result
        /// throws on first use.
        /// </summary>
        protected abstract UnityEngine.UI.MaskableGraphic MaskableGraphicComp { get; }

        public MaskableGraphic.CullStateChangedEvent OnCullStateChanged
        {
            get { return MaskableGraphicComp.onCullStateChanged; }
            // Assigning replaces the event object and drops any listeners added to the old one.
            set { MaskableGraphicComp.onCullStateChanged = value; }
        }
        public bool Maskable
        { 
            get { return MaskableGraphicComp.maskable; }
            set { MaskableGraphicComp.maskable = value; }
        }
        public virtual Material GetModifiedMaterial(Material baseMaterial)
        {
            return MaskableGraphicComp.GetModifiedMaterial(baseMaterial);
        }
        /// <summary>
        /// Culls the renderer unless validRect is true and clipRect overlaps the graphic's rect on
        /// the root canvas.
        /// </summary>
        public virtual void Cull(Rect clipRect, bool validRect)
        {
            MaskableGraphicComp.Cull(clipRect, validRect);
        }
        public virtual void SetClipRect(Rect clipRect, bool validRect)
        {
            MaskableGraphicComp.SetClipRect(clipRect, validRect);
        }
        public virtual void RecalculateClipping()
        { 
            MaskableGraphicComp.RecalculateClipping();
        }
        public virtual void RecalculateMasking()
        {
            MaskableGraphicComp.RecalculateMasking();
        }
    }


}
