/*
 * A RawImage that reports no main texture and no render material while its texture is unset,
 * instead of the RawImage fallbacks, so an empty image gives the renderer nothing to draw.
 */
using UnityEngine.UI;
using UnityEngine;

namespace DorsaVel
{
    public class GUITexture : RawImage
    {
        public override Texture mainTexture
        {
            get
            {
                if (texture == null) return null;
                else return base.mainTexture;
            }
        }
        public override Material materialForRendering
        {
            get
            {
                if (texture == null) return null;
                else return base.materialForRendering;
            }
        }
    }
}
