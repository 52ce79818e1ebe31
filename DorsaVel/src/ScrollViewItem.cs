/*
 * The choice is made once per drag from the first delta and kept until OnEndDrag. While it holds,
 * the inner view's scroll component is disabled and the begin, drag and end events go to the
 * parent's.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace DorsaVel
{
    /// <summary>
    /// Links a scroll view to the view it sits in: a drag along an axis the view does not scroll
    /// moves the parent's scroll rect instead, while the view's own stays still.
    /// </summary>
    public class ScrollViewItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private DorsaVelScrollView m_View;
        [SerializeField]
        private DorsaVelScrollView m_ParentView;
        [System.NonSerialized]
        private bool m_IsToParent = false;

        /// <summary>
        /// An existing component is reused and both views are bound again, so calling again
        /// replaces the parent rather than stacking handlers.
        /// </summary>
        public static ScrollViewItem Add(DorsaVelScrollView view, DorsaVelScrollView parentView)
        {
            var item = view.CachedObj.GetComponent<ScrollViewItem>();
            if (item == null)
            {
                item = view.CachedObj.AddComponent<ScrollViewItem>();
            }
            item.m_View = view;
            item.m_ParentView = parentView;
            return item;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Equal movement on both axes, a zero delta included, counts as vertical.
            bool isHorizontal = Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y);
            m_IsToParent = m_ParentView != null && m_ParentView != m_View && (isHorizontal ? !m_View.Horizontal : !m_View.Vertical);
            if (m_IsToParent)
            {
                m_View._ScrollView.enabled = false;
                m_ParentView._ScrollView.OnBeginDrag(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_IsToParent)
            {
                m_ParentView._ScrollView.OnDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (m_IsToParent)
            {
                // The flag is cleared first, and the inner view is re-enabled only after the
                // parent has finished its drag.
                m_IsToParent = false;
                m_ParentView._ScrollView.OnEndDrag(eventData);
                m_View._ScrollView.enabled = true;
            }
        }
    }
}
