/*
 * Exposes a Unity Scrollbar's value, size, step count, direction and change event through a
 * DorsaVelImage subclass, forwarding each property and method to m_Scrollbar. The handle image is
 * only stored and returned, never driven from here. Rebuild calls the scrollbar before the base
 * image, the opposite of DorsaVelSlider and DorsaVelScrollView.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    /// <summary>
    /// Wraps a Scrollbar and its handle image; DorsaVelScrollView reads _Scrollbar to attach the bar to
    /// its scroll rect.
    /// </summary>
    public class DorsaVelScrollbar : DorsaVelImage
    {
        [SerializeField]
        private Scrollbar m_Scrollbar;
        /// <summary>
        /// 滑块控件
        /// </summary>
        [SerializeField]
        private DorsaVelImage m_HandleWidget;

        /// 内部使用的抽象数据
        internal Scrollbar _Scrollbar { get { return m_Scrollbar; } }
        /// 滑块控件
        public DorsaVelImage HandleWidget { get { return m_HandleWidget; } }
        /// 位置变动事件
        public Scrollbar.ScrollEvent OnValueChanged { get { return m_Scrollbar.onValueChanged; } set { m_Scrollbar.onValueChanged = value; } }
        /// 步数
        public int NumberOfSteps { get { return m_Scrollbar.numberOfSteps; } set { m_Scrollbar.numberOfSteps = value; } }
        /// 滑块大小
        public float Size { get { return m_Scrollbar.size; } set { m_Scrollbar.size = value; } }
        /// 位置
        public float Value { get { return m_Scrollbar.value; } set { m_Scrollbar.value = value; } }
        /// 方向
        public Scrollbar.Direction Direction { get { return m_Scrollbar.direction; } set { m_Scrollbar.direction = value; } }

        /// 设置布局方向
        public void SetDirection(Scrollbar.Direction direction, bool includeRectLayouts)
        {
            // With includeRectLayouts true, Unity's Scrollbar.SetDirection also flips the
            // scrollbar's RectTransform layout when the axis or reversal changes.
            m_Scrollbar.SetDirection(direction, includeRectLayouts);
        }
        public override void GraphicUpdateComplete()
        {
            m_Scrollbar.GraphicUpdateComplete();
        }
        public override void LayoutComplete()
        {
            m_Scrollbar.LayoutComplete();
        }
        public override void Rebuild(CanvasUpdate executing)
        {
            // Scrollbar first, then the image's own rebuild, within the same CanvasUpdate stage.
            m_Scrollbar.Rebuild(executing);
            base.Rebuild(executing);
        }
    }
}
