/*
 * Wraps a GUITexture inside a DorsaVelMaskableGraphic, forwarding texture, UV rect and native
 * sizing to m_Widget and handing it to the base class as its graphic.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class DorsaVelTexture : DorsaVelMaskableGraphic
    {
        [SerializeField]
        private GUITexture m_Widget;

        /// 内部使用的抽象数据
        internal GUITexture _Widget { get { return m_Widget; } }

        /// 到组件模块资源中
        internal override void OnToMoudleResources()
        {
            base.OnToMoudleResources();
            // The texture is dropped when the widget moves into module resources, and nothing here
            // sets it back.
            m_Widget.texture = null;
        }

        protected override MaskableGraphic MaskableGraphicComp { get { return m_Widget; } }
        protected override Graphic GraphicsComp { get { return m_Widget; } }

        /// 主贴图
        public override Texture MainTexture { get { return m_Widget.mainTexture; } }
        /// 贴图
        public Texture Texture { get { return m_Widget.texture; } set { m_Widget.texture = value; } }
        /// uv坐标
        public Rect UvRect { get { return m_Widget.uvRect; } set { m_Widget.uvRect = value; } }

        public override void SetNativeSize()
        {
            m_Widget.SetNativeSize();
        }
    }
}
