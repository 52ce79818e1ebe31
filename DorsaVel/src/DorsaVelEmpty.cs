/*
 * Wraps a GUIEmpty, an Image that draws nothing, so the rect can catch raycasts without rendering;
 * the raycast flag and dirtying go to that widget, and native size means full size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class DorsaVelEmpty : DorsaVelRect
    {
        [SerializeField]
        GUIEmpty m_Widget;
        internal GUIEmpty _Empty
        {
            get
            {
                return m_Widget;
            }
        }

        public override void SetNativeSize()
        {
            SetFullSize(0);
        }

        /// <summary>
        /// Reads and writes m_Widget, which must be assigned.
        /// </summary>
        public override bool RaycastTarget
        {
            get
            {
                return m_Widget.raycastTarget;
            }
            set
            {
                m_Widget.raycastTarget = value;
            }
        }

        public override void SetAllDirty()
        {
            m_Widget.SetAllDirty();
        }
    }
}
