using UnityEngine;
using UnityEngine.EventSystems;

namespace DorsaVel
{
    /// <summary>
    /// Receives the drags of a widget's object and hands each to the widget's OnPointerDrag.
    /// </summary>
    public class DorsaVelDragComponent : MonoBehaviour, IDragHandler
    {
        public static DorsaVelDragComponent Add(DorsaVelRect rect)
        {
            var comp = rect.CachedObj.GetComponent<DorsaVelDragComponent>();
            if (comp == null)
            {
                comp = rect.CachedObj.AddComponent<DorsaVelDragComponent>();
            }
            return comp;
        }

        public void OnDrag(PointerEventData eventData)
        {
            GetComponent<DorsaVelRect>().OnPointerDrag(eventData);
        }
    }
}
