/*
 * Wraps a GUIScrollRect with its viewport image, RectMask2D, content rect and two scrollbar
 * widgets, so callers work with DorsaVel widgets instead of the Unity components. Nearly every
 * property and method forwards straight to m_ScrollRect, so that serialized field must be assigned
 * before any member other than the widget getters is used. The scrollbar setters keep the scroll
 * rect and the stored widget in step. Rebuild runs the base rebuild before the scroll rect's.
 * RefreshChildDragToView pairs every nested scroll view with this one through ScrollViewItem.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class DorsaVelScrollView : DorsaVelImage
    {
        /// <summary>
        /// Serialized reference to the scroll component that almost every member below reads and
        /// writes; the widget fields only hold the matching DorsaVel wrappers.
        /// </summary>
        [SerializeField]
        private GUIScrollRect m_ScrollRect;
        /// <summary>
        /// 视口控件
        /// </summary>
        [SerializeField]
        private DorsaVelImage m_ViewportWidget;
        /// <summary>
        /// 遮罩
        /// </summary>
        [SerializeField]
        private RectMask2D m_Mask;
        /// <summary>
        /// 内容控件
        /// </summary>
        [SerializeField]
        private DorsaVelRect m_ContentWidget;
        /// <summary>
        /// 水平进度条控件
        /// </summary>
        [SerializeField]
        private DorsaVelScrollbar m_HorizontalScrollbarWidget;
        /// <summary>
        /// 垂直进度条控件
        /// </summary>
        [SerializeField]
        private DorsaVelScrollbar m_VerticalScrollbarWidget;

        /// 内部使用的抽象数据
        internal GUIScrollRect _ScrollView { get { return m_ScrollRect; } }
        /// 视口控件
        public DorsaVelImage ViewportWidget { get { return m_ViewportWidget; } }
        /// 遮罩
        public RectMask2D Mask { get { return m_Mask; } }
        /// 内容控件
        public DorsaVelRect ContentWidget { get { return m_ContentWidget; } }
        /// 水平进度条控件
        public DorsaVelScrollbar HorizontalScrollbarWidget
        {
            get
            {
                return m_HorizontalScrollbarWidget;
            }
            set
            {
                // The scroll rect is updated before the field, so a null value throws on
                // value._Scrollbar and leaves both the scroll rect and m_HorizontalScrollbarWidget
                // unchanged.
                m_ScrollRect.horizontalScrollbar = value._Scrollbar;
                m_HorizontalScrollbarWidget = value;
            }
        }
        /// 垂直进度条控件
        public DorsaVelScrollbar VerticalScrollbarWidget
        {
            get
            {
                return m_VerticalScrollbarWidget;
            }
            set
            {
                // Same order as the horizontal setter: a null value throws before either the
                // scroll rect or the stored widget changes.
                m_ScrollRect.verticalScrollbar = value._Scrollbar;
                m_VerticalScrollbarWidget = value;
            }
        }

        /// <summary>
        /// 刷新子滚动列表为拖拽滚动父列表的情况
        /// </summary>
        public void RefreshChildDragToView()
        {
            // The true argument includes inactive children, and GetComponentsInChildren also
            // returns a component on CachedObj itself, so if CachedObj carries a
            // DorsaVelScrollView it is in the array too.
            var arr = CachedObj.GetComponentsInChildren<DorsaVelScrollView>(true);
            if(arr != null)
            {
                foreach(var v in arr)
                {
                    // Each found view, however deeply nested, is passed with this view as the
                    // second argument; calling the method again passes the same pairs again.
                    ScrollViewItem.Add(v, this);
                }
            }
        }

        /// 回弹系数
        public float Elasticity { get { return m_ScrollRect.elasticity; } set { m_ScrollRect.elasticity = value; } }
        /// 惯性
        public bool Inertia { get { return m_ScrollRect.inertia; } set { m_ScrollRect.inertia = value; } }
        /// 减速率
        public float DecelerationRate { get { return m_ScrollRect.decelerationRate; } set { m_ScrollRect.decelerationRate = value; } }
        /// 滚轮灵敏度
        public float ScrollSensitivity { get { return m_ScrollRect.scrollSensitivity; } set { m_ScrollRect.scrollSensitivity = value; } }
        /// 水平滚动进度条可见性
        public ScrollRect.ScrollbarVisibility HorizontalScrollbarVisibility { get { return m_ScrollRect.horizontalScrollbarVisibility; } set { m_ScrollRect.horizontalScrollbarVisibility = value; } }
        /// 垂直滚动进度条可见性
        public ScrollRect.ScrollbarVisibility VerticalScrollbarVisibility { get { return m_ScrollRect.verticalScrollbarVisibility; } set { m_ScrollRect.verticalScrollbarVisibility = value; } }
        /// 水平滚动进度条的间距
        public float HorizontalScrollbarSpacing { get { return m_ScrollRect.horizontalScrollbarSpacing; } set { m_ScrollRect.horizontalScrollbarSpacing = value; } }
        /// 垂直滚动进度条的间距
        public float VerticalScrollbarSpacing { get { return m_ScrollRect.verticalScrollbarSpacing; } set { m_ScrollRect.verticalScrollbarSpacing = value; } }
        /// 速度
        public Vector2 Velocity { get { return m_ScrollRect.velocity; } set { m_ScrollRect.velocity = value; } }
        /// 内容移动类型
        public ScrollRect.MovementType MovementType { get { return m_ScrollRect.movementType; } set { m_ScrollRect.movementType = value; } }
        /// 内容归一化位置
        public Vector2 NormalizedPosition { get { return m_ScrollRect.normalizedPosition; } set { m_ScrollRect.normalizedPosition = value; } }
        /// 水平归一化位置
        public float HorizontalNormalizedPosition { get { return m_ScrollRect.horizontalNormalizedPosition; } set { m_ScrollRect.horizontalNormalizedPosition = value; } }
        /// 垂直归一化位置
        public float VerticalNormalizedPosition { get { return m_ScrollRect.verticalNormalizedPosition; } set { m_ScrollRect.verticalNormalizedPosition = value; } }
        #region ILayoutElement
        /// 全局最小宽度
        public override float MinWidth { get { return m_ScrollRect.minWidth; } }
        /// 优先宽度
        public override float PreferredWidth { get { return m_ScrollRect.preferredWidth; } }
        /// 灵活宽度
        public override float FlexibleWidth { get { return m_ScrollRect.flexibleWidth; } }
        /// 全局最小高度
        public override float MinHeight { get { return m_ScrollRect.minHeight; } }
        /// 优先高度
        public override float PreferredHeight { get { return m_ScrollRect.preferredHeight; } }
        /// 灵活高度
        public override float FlexibleHeight { get { return m_ScrollRect.flexibleHeight; } }
        /// 优先级
        public override int LayoutPriority { get { return m_ScrollRect.layoutPriority; } }
        #endregion
        /// 内容位置变动事件
        public ScrollRect.ScrollRectEvent OnValueChanged { get { return m_ScrollRect.onValueChanged; } set { m_ScrollRect.onValueChanged = value; } }
        /// 垂直满足
        public bool Vertical { get { return m_ScrollRect.vertical; } set { m_ScrollRect.vertical = value; } }
        /// 水平满足
        public bool Horizontal { get { return m_ScrollRect.horizontal; } set { m_ScrollRect.horizontal = value; } }

        /// 计算水平布局
        public override void CalculateLayoutInputHorizontal() { m_ScrollRect.CalculateLayoutInputHorizontal(); }
        /// 计算垂直布局
        public override void CalculateLayoutInputVertical() { m_ScrollRect.CalculateLayoutInputVertical(); }
        /// <summary>
        /// These CanvasUpdate callbacks go only to the scroll rect; unlike Rebuild, they do not
        /// call the base class versions.
        /// </summary>
        public override void GraphicUpdateComplete() { m_ScrollRect.GraphicUpdateComplete(); }
        /// <summary>
        /// Reports the scroll rect's active state, not this image's.
        /// </summary>
        public bool IsActive() { return m_ScrollRect.IsActive(); }
        public override void LayoutComplete() { m_ScrollRect.LayoutComplete(); }
        /// <summary>
        /// The image's own rebuild runs first and the scroll rect's second for the same
        /// CanvasUpdate stage; DorsaVelScrollbar uses the opposite order.
        /// </summary>
        public override void Rebuild(CanvasUpdate executing) { base.Rebuild(executing); m_ScrollRect.Rebuild(executing); }
        public virtual void SetLayoutHorizontal() { m_ScrollRect.SetLayoutHorizontal(); }
        public virtual void SetLayoutVertical() { m_ScrollRect.SetLayoutVertical(); }
    }
}
