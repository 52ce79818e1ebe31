/*
 * Abstract base for rects that render through a Graphic: subclasses supply it via GraphicsComp and
 * members forward to it. On top of forwarding it swaps in gray and hole materials from
 * DorsaVelManager, and starts DOTween color and fade tweens targeted at CachedTran. GraphicsComp
 * is read on every access, so a subclass returning null makes members throw.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace DorsaVel
{
    public abstract class DorsaVelGraphic : DorsaVelRect
    {
        protected abstract Graphic GraphicsComp { get; }

        public override bool RaycastTarget
        {
            get
            {
                return GraphicsComp.raycastTarget;
            }
            set
            {
                if (GraphicsComp.raycastTarget != value) GraphicsComp.raycastTarget = value;
            }
        }

        public Color Color
        {
            get { return GraphicsComp.color;}
            set { GraphicsComp.color = value; }
        }
        public float Alpha
        {
            get { return GraphicsComp.color.a; }
            set
            {
                // Color is a struct, so a copy is changed and written back; assigning color.a on
                // the property directly would not compile.
                Color color = GraphicsComp.color;
                color.a = value;
                GraphicsComp.color = color;
            }
        }

        public override void SetAllDirty()
        {
            GraphicsComp.SetAllDirty();
        }

        public static Material DefaultGraphicMaterial { get { return Graphic.defaultGraphicMaterial;} }
        public Canvas Canvas { get { return GraphicsComp.canvas; } }
        public CanvasRenderer CanvasRenderer { get { return GraphicsComp.canvasRenderer;} }
        public virtual Material DefaultMaterial { get { return GraphicsComp.defaultMaterial;} }
        public int Depth { get { return GraphicsComp.depth;} }
        /// <summary>
        /// Tracks only the gray toggle; SetHole or the Material setter do not update it, so a hole
        /// material survives IsGray = false when the flag was already false.
        /// </summary>
        [System.NonSerialized] bool m_IsGray = false;
        public bool IsGray
        {
            get
            {
                return m_IsGray;
            }
            set
            {
                if (m_IsGray != value)
                {
                    m_IsGray = value;
                    if (m_IsGray)
                    {
                        GraphicsComp.material = DorsaVelManager.GrayMaterial;
                    }else
                    {
                        // Null makes the Graphic fall back to its default material.
                        GraphicsComp.material = null;
                    }
                }
            }
        }
        public void SetGray(float scale)
        {
            // If the graphic is already gray, IsGray does not reassign the material, so _GrayScale
            // is written to whatever material is current.
            IsGray = true;
            if(GraphicsComp.material != null)GraphicsComp.material.SetFloat("_GrayScale", scale);
        }

        /// <summary>
        /// The hole center is offset by RootCanvasPos before going to _Center, and current goes to
        /// _Silder as a single float.
        /// </summary>
        public void SetHole(Vector2 center, float current)
        {
            GraphicsComp.material = DorsaVelManager.HoleMaterial;
            GraphicsComp.material.SetVector("_Center", center + RootCanvasPos);
            GraphicsComp.material.SetFloat("_Silder", current);
        }

        /// <summary>
        /// Rectangular variant: a separate material, the same center offset, with current sent as
        /// _Size.
        /// </summary>
        public void SetHole(Vector2 center, Vector2 current)
        {
            GraphicsComp.material = DorsaVelManager.HoleRectMaterial;
            GraphicsComp.material.SetVector("_Center", center + RootCanvasPos);
            GraphicsComp.material.SetVector("_Size", current);
        }
        
        public virtual Texture MainTexture { get { return GraphicsComp.mainTexture;} }
        public virtual Material Material { get { return GraphicsComp.material; } set { GraphicsComp.material = value;} }
        public virtual Material MaterialForRendering { get { return GraphicsComp.materialForRendering;} }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { GraphicsComp.CrossFadeAlpha(alpha, duration, ignoreTimeScale); }
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { GraphicsComp.CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha); }
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB) { GraphicsComp.CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, useRGB); }
        public Rect GetPixelAdjustedRect()
        {
            return GraphicsComp.GetPixelAdjustedRect();
        }
        public virtual void GraphicUpdateComplete() { GraphicsComp.GraphicUpdateComplete(); }
        public virtual void LayoutComplete() { GraphicsComp.LayoutComplete();}
        public Vector2 PixelAdjustPoint(Vector2 point)
        {
            return GraphicsComp.PixelAdjustPoint(point);
        }
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return GraphicsComp.Raycast(sp, eventCamera);
        }
        public virtual void Rebuild(CanvasUpdate update) { GraphicsComp.Rebuild(update);}
        public virtual void SetLayoutDirty() { GraphicsComp.SetLayoutDirty();}
        public virtual void SetMaterialDirty() { GraphicsComp.SetMaterialDirty();}
        public virtual void SetVerticesDirty() { GraphicsComp.SetVerticesDirty();}
        public void RegisterDirtyLayoutCallback(UnityAction action) { GraphicsComp.RegisterDirtyLayoutCallback(action); }
        public void RegisterDirtyMaterialCallback(UnityAction action) { GraphicsComp.RegisterDirtyMaterialCallback(action);}
        public void RegisterDirtyVerticesCallback(UnityAction action) { GraphicsComp.RegisterDirtyVerticesCallback(action);}
        public void UnregisterDirtyLayoutCallback(UnityAction action) { GraphicsComp.UnregisterDirtyLayoutCallback(action); }
        public void UnregisterDirtyMaterialCallback(UnityAction action) { GraphicsComp.UnregisterDirtyMaterialCallback(action); }
        public void UnregisterDirtyVerticesCallback(UnityAction action) { GraphicsComp.UnregisterDirtyVerticesCallback(action); }

        /// <summary>
        /// SetTarget(CachedTran) ties these tweens to the transform rather than the Graphic, so
        /// DOTween.Kill(CachedTran) stops them.
        /// </summary>
        public Tweener DOBlendableColor(Color endValue, float duration) { return GraphicsComp.DOBlendableColor(endValue, duration).SetTarget(CachedTran); }
        public Tweener DOColor(Color endValue, float duration) { return GraphicsComp.DOColor(endValue, duration).SetTarget(CachedTran); }
        public Tweener DOFade(float endValue, float duration) { return GraphicsComp.DOFade(endValue, duration).SetTarget(CachedTran); }
    }
}
