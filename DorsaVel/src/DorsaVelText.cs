/*
 * Wraps a Unity Text inside a DorsaVelMaskableGraphic, so the base class works through m_Widget,
 * and exposes the text's font, layout and generation members as forwarding properties. The module
 * hooks strip the font and string when the widget goes into module resources and restore only the
 * default font when a module is initialised. SetEventHeight and SetSizeFitter add a
 * ContentSizeFitter on first use, configure it, and force an immediate layout rebuild so the new
 * size is in place on return. DOText starts a DOTween text tween keyed to the cached transform.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    [ExecuteInEditMode]
    public class DorsaVelText : DorsaVelMaskableGraphic
    {
        [SerializeField]
        private Text m_Widget;
        /// <summary>
        /// Created lazily by the sizing methods and kept only in memory; it is not saved with the
        /// object, so a reloaded object starts with it null.
        /// </summary>
        [System.NonSerialized]
        private ContentSizeFitter m_Fitter;

        /// 内部使用的抽象数据
        internal Text _Text { get { return m_Widget; } }

        /// 到组件模块资源中
        internal override void OnToMoudleResources()
        {
            base.OnToMoudleResources();
            // Font and text are both cleared here; OnMoudleInit restores only the font, so the
            // text stays empty until it is set again.
            m_Widget.font = null;
            m_Widget.text = "";
        }
        /// 到组件模块编辑状态中
        internal override void OnToMoudleEditor()
        {
            base.OnToMoudleEditor();
        }
        /// 组件模块初始化
        internal override void OnMoudleInit()
        {
            base.OnMoudleInit();
            // DorsaVelManager.DefaultFont is applied on init, so a module never comes up without a
            // font.
            m_Widget.font = DorsaVelManager.DefaultFont;
        }

        /// 设置适应文本高度
        public void SetEventHeight(float height)
        {
            // The fitter is created once and shared by both sizing methods, so whichever method
            // runs last decides its fit modes.
            if (m_Fitter == null)
            {
                m_Fitter = gameObject.AddComponent<ContentSizeFitter>();
            }
            m_Fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            m_Fitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            // The rebuild runs now instead of at the next canvas update, so the width chosen by
            // the fitter is already in sizeDelta when the next line reads it.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(CachedTran);
            // Keeps the fitted width and replaces the height: a preferred width of 180 and a
            // height of 40 set SizeDelta to (180, 40). The vertical mode is unconstrained, so the
            // fitter leaves that height alone.
            SizeDelta = new Vector2(CachedTran.sizeDelta.x, height);
        }
        /// 设置适应文本大小
        public void SetSizeFitter(bool isHorizontalFit = true, bool isVerticalFit = true)
        {
            if (m_Fitter == null)
            {
                m_Fitter = gameObject.AddComponent<ContentSizeFitter>();
            }
            // Each axis is set independently: PreferredSize makes that axis follow the text's
            // preferred size, while Unconstrained leaves it at whatever size it was last given.
            if (isHorizontalFit)
            {
                m_Fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            else
            {
                m_Fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
            if (isVerticalFit)
            {
                m_Fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            else
            {
                m_Fitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
            // Forces the layout now so callers can read the fitted size immediately.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(CachedTran);
        }

        /// <summary>
        /// Both overrides hand the Text to the base class as the graphic it works on.
        /// </summary>
        protected override MaskableGraphic MaskableGraphicComp { get { return m_Widget; } }
        protected override Graphic GraphicsComp { get { return m_Widget; } }

        /// 按几何体对齐
        public bool AlignByGeometry { get { return m_Widget.alignByGeometry; } set { m_Widget.alignByGeometry = value; } }
        /// 对齐
        public TextAnchor Alignment { get { return m_Widget.alignment; } set { m_Widget.alignment = value; } }
        /// 缓存文本生成器
        public TextGenerator CachedTextGenerator { get { return m_Widget.cachedTextGenerator; } }
        /// 缓存文本生成器组合适应
        public TextGenerator CachedTextGeneratorForLayout { get { return m_Widget.cachedTextGeneratorForLayout; } }
        /// 灵活高度
        public virtual float FlexibleHeight { get { return m_Widget.flexibleHeight; } }
        /// 灵活宽度
        public virtual float FlexibleWidth { get { return m_Widget.flexibleWidth; } }
        /// 字体
        public Font Font { get { return m_Widget.font; } set { m_Widget.font = value; } }
        /// 字体大小
        public int FontSize { get { return m_Widget.fontSize; } set { m_Widget.fontSize = value; } }
        /// 字体样式
        public FontStyle FontStyle { get { return m_Widget.fontStyle; } set { m_Widget.fontStyle = value; } }
        /// 水平溢出
        public HorizontalWrapMode HorizontalOverflow { get { return m_Widget.horizontalOverflow; } set { m_Widget.horizontalOverflow = value; } }
        /// 布局优先级
        public virtual int LayoutPriority { get { return m_Widget.layoutPriority; } }
        /// 行间距
        public float LineSpacing { get { return m_Widget.lineSpacing; } set { m_Widget.lineSpacing = value; } }
        /// 主贴图
        public override Texture MainTexture { get { return m_Widget.mainTexture; } }
        /// 最小高度
        public virtual float MinHeight { get { return m_Widget.minHeight; } }
        /// 最小宽度
        public virtual float MinWidth { get { return m_Widget.minWidth; } }
        /// 目标单位像素信息
        public float PixelsPerUnit { get { return m_Widget.pixelsPerUnit; } }
        /// 优先高度
        public virtual float PreferredHeight { get { return m_Widget.preferredHeight; } }
        /// 优先宽度
        public virtual float PreferredWidth { get { return m_Widget.preferredWidth; } }
        /// 重新调整文字大小以达到最佳效果
        public bool ResizeTextForBestFit { get { return m_Widget.resizeTextForBestFit; } set { m_Widget.resizeTextForBestFit = value; } }
        /// 重新调整文本最大大小
        public int ResizeTextMaxSize { get { return m_Widget.resizeTextMaxSize; } set { m_Widget.resizeTextMaxSize = value; } }
        /// 重新调整文本最小大小
        public int ResizeTextMinSize { get { return m_Widget.resizeTextMinSize; } set { m_Widget.resizeTextMinSize = value; } }
        /// 支持富文本
        public bool SupportRichText { get { return m_Widget.supportRichText; } set { m_Widget.supportRichText = value; } }
        /// 显示文本
        public virtual string Text { get { return m_Widget.text; } set { m_Widget.text = value; } }
        /// 垂直溢出
        public VerticalWrapMode VerticalOverflow { get { return m_Widget.verticalOverflow; } set { m_Widget.verticalOverflow = value; } }

        /// 得到文本锚点位置
        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            // Returns Unity's pivot for the anchor; for example, UpperLeft gives (0, 1) and
            // MiddleCenter gives (0.5, 0.5).
            return UnityEngine.UI.Text.GetTextAnchorPivot(anchor);
        }
        /// 计算水平布局
        public virtual void CalculateLayoutInputHorizontal() { m_Widget.CalculateLayoutInputHorizontal(); }
        /// 计算垂直布局
        public virtual void CalculateLayoutInputVertical() { m_Widget.CalculateLayoutInputVertical(); }

        /// 字体贴图改变
        public void FontTextureChanged()
        {
            m_Widget.FontTextureChanged();
        }
        /// 获取生成设置
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return m_Widget.GetGenerationSettings(extents);
        }
        /// 文本改变动画
        public Tweener DOText(string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // DOTween's Text tween gets CachedTran as its target, so killing or completing tweens
            // by that transform also affects this one.
            return m_Widget.DOText(endValue, duration, richTextEnabled, scrambleMode, scrambleChars).SetTarget(CachedTran);
        }
    }
}
