/*
 * Wraps a serialized GUIImage widget so a DorsaVel element exposes the widget's sprite, fill,
 * layout and raycast settings, most of them as plain pass-throughs. Sprites are addressed by name.
 * SpriteName stores the name on the widget, and SpriteNameAutoScale or SetNativeSize then sizes
 * the rect from the dimensions DorsaVelManager reports for that name. The module hooks clear the
 * sprite when switching to resources and reassign the stored name on init. Both destroy paths
 * report the widget back to DorsaVelManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DorsaVel
{
    public class DorsaVelImage : DorsaVelMaskableGraphic
    {
        /// <summary>
        /// Every member forwards to this widget, and none of them checks it for null, so it must be
        /// assigned.
        /// </summary>
        [SerializeField]
        GUIImage m_Widget;

        internal GUIImage _Image
        {
            get
            {
                return m_Widget;
            }
        }

        /// <summary>
        /// Drops the sprite reference. A dynamic widget also loses its name, while a non-dynamic
        /// one keeps it so OnMoudleInit can assign it again.
        /// </summary>
        override internal void OnToMoudleResources()
        {
            base.OnToMoudleResources();
            m_Widget.sprite = null;
            if (m_Widget.IsDynamic)
                m_Widget.SpriteName = "";
        }
        override internal void OnToMoudleEditor()
        {
            base.OnToMoudleEditor();
        }
        override internal void OnMoudleInit()
        {
            base.OnMoudleInit();
            // An empty name is skipped; otherwise the widget's own stored name is assigned back to
            // it through the SpriteName setter.
            if (!string.IsNullOrEmpty(m_Widget.SpriteName))
                this.SpriteName = m_Widget.SpriteName;
        }

        /// <summary>
        /// sprite的名字（gui设计器中的名字）
        /// </summary>
        public string SpriteName
        {
            set
            {
                m_Widget.SpriteName = value;
            }
            get
            {
                return m_Widget.SpriteName;
            }
        }

        /// <summary>
        /// Assigns the name and then sizes the rect to that sprite; reading it is the same as
        /// reading SpriteName.
        /// </summary>
        public string SpriteNameAutoScale
        {
            set
            {
                this.SpriteName = value;
                this.SetNativeSize();
            }
            get
            {
                return m_Widget.SpriteName;
            }
        }

        protected override MaskableGraphic MaskableGraphicComp
        {
            get
            {
                return m_Widget;
            }
        }

        protected override Graphic GraphicsComp
        {
            get
            {
                return m_Widget;
            }
        }

        /// <summary>
        /// Reports the widget to DorsaVelManager when the base class runs its pre-destroy step;
        /// OnDestroy below makes the same call when Unity destroys the component.
        /// </summary>
        protected override void BeforeDestroy()
        {
            DorsaVelManager.OnDestroyImage(m_Widget);
        }

        void OnDestroy()
        {
            DorsaVelManager.OnDestroyImage(m_Widget);
        }

        public override void SetNativeSize()
        {
            if (!string.IsNullOrEmpty(SpriteName))
            {
                float width = DorsaVelManager.GetImageWidth(SpriteName);
                float height = DorsaVelManager.GetImageHeight(SpriteName);
                // Making anchorMax equal to anchorMin collapses the anchors to a point, which
                // makes sizeDelta the rect's real size. A sprite the manager reports as 64 by 32
                // gives exactly a 64 by 32 rect, whatever the parent's size.
                CachedTran.anchorMax = CachedTran.anchorMin;
                CachedTran.sizeDelta = new Vector2(width, height);
                SetAllDirty();
            }
        }

        // =========================Image======================================
        public static Material DefaultETC1GraphicMaterial { get { return Image.defaultETC1GraphicMaterial; } }
        public float AlphaHitTestMinimumThreshold { get { return m_Widget.alphaHitTestMinimumThreshold; } set { m_Widget.alphaHitTestMinimumThreshold = value; } }
        public float FillAmount { get { return m_Widget.fillAmount; } set { m_Widget.fillAmount = value; } }
        public bool FillCenter { get { return m_Widget.fillCenter; } set { m_Widget.fillCenter = value; } }
        public bool FillClockwise { get { return m_Widget.fillClockwise; } set { m_Widget.fillClockwise = value; } }
        public Image.FillMethod FillMethod { get { return m_Widget.fillMethod; } set { m_Widget.fillMethod = value; } }
        public int FillOrigin { get { return m_Widget.fillOrigin; } set { m_Widget.fillOrigin = value; } }
        public virtual float FlexibleHeight { get { return m_Widget.flexibleHeight; } }
        public virtual float FlexibleWidth { get { return m_Widget.flexibleWidth; } }
        public bool HasBorder { get { return m_Widget.hasBorder; } }
        public virtual int LayoutPriority { get { return m_Widget.layoutPriority; } }
        public override Texture MainTexture { get { return m_Widget.mainTexture; } }
        public override Material Material { get { return m_Widget.material; } set { m_Widget.material = value; } }
        public virtual float MinHeight { get { return m_Widget.minHeight; } }
        public virtual float MinWidth { get { return m_Widget.minWidth; } }
        public Sprite OverrideSprite { get { return m_Widget.overrideSprite; } set { m_Widget.overrideSprite = value; } }
        public float PixelsPerUnit { get { return m_Widget.pixelsPerUnit; } }
        public virtual float PreferredHeight { get { return m_Widget.preferredHeight; } }
        public virtual float PreferredWidth { get { return m_Widget.preferredWidth; } }
        public bool PreserveAspect { get { return m_Widget.preserveAspect; } set { m_Widget.preserveAspect = value; } }
        public Sprite Sprite
        {
            get { return m_Widget.sprite; }
            // Assigning null also sets the stored name to null, so a later SetNativeSize does
            // nothing; a non-null sprite leaves the name unchanged.
            set
            {
                m_Widget.sprite = value;
                if (value == null)
                    SpriteName = null;
            }
        }
        public Image.Type Type { get { return m_Widget.type; } set { m_Widget.type = value; } }
        public virtual void CalculateLayoutInputHorizontal() { m_Widget.CalculateLayoutInputHorizontal(); }
        public virtual void CalculateLayoutInputVertical() { m_Widget.CalculateLayoutInputVertical(); }
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) { return m_Widget.IsRaycastLocationValid(screenPoint, eventCamera); }

        /// <summary>
        /// SetTarget ties the tween to the cached transform rather than the widget, so DOTween
        /// calls filtered by that transform as target, such as killing its tweens, include this
        /// one.
        /// </summary>
        public Tweener DOFillAmount(float endValue, float duration)
        {
            return m_Widget.DOFillAmount(endValue, duration).SetTarget(CachedTran);
        }
        public Sequence DOGradientColor(Gradient gradient, float duration)
        {
            return m_Widget.DOGradientColor(gradient, duration).SetTarget(CachedTran);
        }
    }
}
