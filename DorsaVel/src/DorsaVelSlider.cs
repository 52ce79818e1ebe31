/*
 * Exposes a Unity Slider through a DorsaVelImage subclass: value, range, whole-number mode,
 * direction, handle and change event all read and write m_Slider, and the fill image is only
 * stored and returned. Value is virtual, so a subclass can intercept it, but NormalizedValue,
 * MinValue and MaxValue still reach the slider directly without going through that override.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class DorsaVelSlider : DorsaVelImage
    {
        /// <summary>
        /// Serialized slider that every member forwards to. With WholeNumbers on, Unity clamps and
        /// rounds Value: with MinValue 0 and MaxValue 10, setting 3.6 stores 4, and NormalizedValue
        /// 0.5 then maps to 5.
        /// </summary>
        [SerializeField]
        private Slider m_Slider;
        /// <summary>
        /// 填充控件
        /// </summary>
        [SerializeField]
        private DorsaVelImage m_FillWidget;

        /// 内部使用的抽象数据
        internal Slider _Slider { get { return m_Slider; } }
        /// 填充控件
        public DorsaVelImage FillWidget { get { return m_FillWidget; } }
        /// 进度条数值正反变化的回调
        public Slider.SliderEvent OnValueChanged { get { return m_Slider.onValueChanged; } set { m_Slider.onValueChanged = value; } }
        /// 归一化数值
        public float NormalizedValue { get { return m_Slider.normalizedValue; } set { m_Slider.normalizedValue = value; } }
        /// 正常状态下的数值
        public virtual float Value { get { return m_Slider.value; } set { m_Slider.value = value; } }

        /// 是否只支持整数
        public bool WholeNumbers { get { return m_Slider.wholeNumbers; } set { m_Slider.wholeNumbers = value; } }
        /// 最大值
        public float MaxValue { get { return m_Slider.maxValue; } set { m_Slider.maxValue = value; } }
        /// 最小值
        public float MinValue { get { return m_Slider.minValue; } set { m_Slider.minValue = value; } }
        /// 滑块方向
        public Slider.Direction Direction { get { return m_Slider.direction; } set { m_Slider.direction = value; } }
        /// 滑块Transform
        public RectTransform HandleRect { get { return m_Slider.handleRect; } set { m_Slider.handleRect = value; } }

        /// 设置布局方向
        public void SetDirection(Slider.Direction direction, bool includeRectLayouts)
        {
            // With includeRectLayouts true, Unity also flips the slider's RectTransform when the
            // axis or reversal changes.
            m_Slider.SetDirection(direction, includeRectLayouts);
        }
        public override void GraphicUpdateComplete()
        {
            m_Slider.GraphicUpdateComplete();
        }
        public override void LayoutComplete()
        {
            m_Slider.LayoutComplete();
        }
        public override void Rebuild(CanvasUpdate executing)
        {
            // The base graphic rebuilds first, then the slider, which is the reverse of
            // DorsaVelScrollbar.
            base.Rebuild(executing);
            m_Slider.Rebuild(executing);
        }
    }
}
