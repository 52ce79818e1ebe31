/*
 * Exposes a serialized Canvas by forwarding nearly every property straight to m_Widget, so
 * m_Widget must be assigned before any of them is used. It also sizes itself to the full root
 * area, adds or removes a CanvasGroup on its own object, and reports RootCanvas and WorldCamera
 * from the shared DorsaVelRoot instance. Its SortingLayerName and SortingOrder are the values
 * DorsaVelActor copies onto the renderers it loads.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class DorsaVelCanvas : DorsaVelRect
    {
        [SerializeField]
        Canvas m_Widget;
        internal Canvas _Canvas
        {
            get
            {
                return m_Widget;
            }
        }

        /// <summary>
        /// A canvas has no content size of its own, so native size means full size.
        /// </summary>
        public override void SetNativeSize()
        {
            SetFullSize(0);
        }

        /// <summary>
        /// DestroyImmediate removes the group at once, which also works in edit mode.
        /// </summary>
        public void DelCanvasGroup()
        {
            var group = CachedObj.GetComponent<CanvasGroup>();
            if(group != null)
            {
                GameObject.DestroyImmediate(group);
            }
        }

        /// <summary>
        /// Returns the existing group when present, so repeated calls never add a second one.
        /// </summary>
        public CanvasGroup AddCanvasGroup()
        {
            var group = CachedObj.GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = CachedObj.AddComponent<CanvasGroup>();
            }
            return group;
        }

        /// <summary>
        /// In play mode the base is called with 2 whatever addSize is; in the editor SizeDelta is
        /// copied from DorsaVelRoot.Inst.Size.
        /// </summary>
        public override void SetFullSize(int addSize = 0)
        {
            if (Application.isPlaying) base.SetFullSize(2);
            else SizeDelta = DorsaVelRoot.Inst.Size;
        }

        /// <summary>
        /// Reports true, marking this rect as a canvas among DorsaVelRect types.
        /// </summary>
        internal override bool IsCanvas { get { return true; } }
        public AdditionalCanvasShaderChannels AdditionalShaderChannels
        {
            get { return m_Widget.additionalShaderChannels; }
            set { m_Widget.additionalShaderChannels = value; }
        }
        /// <summary>
        /// Read-only because the underlying Canvas value is computed; PixelRect and RenderOrder are
        /// likewise read-only.
        /// </summary>
        public int CachedSortingLayerValue { get { return m_Widget.cachedSortingLayerValue;} }
        public float NormalizedSortingGridSize
        {
            get { return m_Widget.normalizedSortingGridSize; }
            set { m_Widget.normalizedSortingGridSize = value; }
        }
        public bool OverridePixelPerfect
        {
            get { return m_Widget.overridePixelPerfect; }
            set { m_Widget.overridePixelPerfect = value; }
        }
        public bool OverrideSorting
        {
            get { return m_Widget.overrideSorting; }
            set { m_Widget.overrideSorting = value; }
        }
        public bool PixelPerfect
        {
            get { return m_Widget.pixelPerfect; }
            set { m_Widget.pixelPerfect = value; }
        }
        public Rect PixelRect { get { return m_Widget.pixelRect; } }
        public float PlaneDistance
        {
            get { return m_Widget.planeDistance; }
            set { m_Widget.planeDistance = value; }
        }
        public float ReferencePixelsPerUnit
        {
            get { return m_Widget.referencePixelsPerUnit; }
            set { m_Widget.referencePixelsPerUnit = value; }
        }
        public RenderMode RenderMode
        {
            get { return m_Widget.renderMode; }
            set { m_Widget.renderMode = value; }
        }
        public int RenderOrder { get { return m_Widget.renderOrder;} }
        /// <summary>
        /// Both RootCanvas and WorldCamera come from DorsaVelRoot.Inst, not from this canvas's own
        /// Canvas.
        /// </summary>
        public DorsaVelCanvas RootCanvas { get { return DorsaVelRoot.Inst.RootCanvas; } }
        public float ScaleFactor
        {
            get { return m_Widget.scaleFactor;}
            set { m_Widget.scaleFactor = value;}
        }
        public int SortingLayerID
        {
            get { return m_Widget.sortingLayerID; }
            set { m_Widget.sortingLayerID = value; }
        }
        public string SortingLayerName
        {
            get { return m_Widget.sortingLayerName; }
            set { m_Widget.sortingLayerName = value; }
        }
        public int SortingOrder
        {
            get { return m_Widget.sortingOrder; }
            set { m_Widget.sortingOrder = value; }
        }
        public int TargetDisplay
        {
            get { return m_Widget.targetDisplay; }
            set { m_Widget.targetDisplay = value; }
        }
        public Camera WorldCamera { get { return DorsaVelRoot.Inst.Camera;} }
        /// <summary>
        /// These static helpers forward directly to Canvas and need no instance.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
            Canvas.ForceUpdateCanvases();
        }
        public static Material GetDefaultCanvasMaterial()
        {
            return Canvas.GetDefaultCanvasMaterial();
        }
        public static Material GetETC1SupportedCanvasMaterial()
        {
            return Canvas.GetETC1SupportedCanvasMaterial();
        }
    }
}
