/*
 * An Image whose sprite is set by name through DorsaVelManager.LoadImage, and which reports no
 * texture or render material while it has no sprite.
 */
using UnityEngine.UI;
using UnityEngine;

namespace DorsaVel
{
    public class GUIImage : Image
    {
        [SerializeField] string m_SpriteName;

        public string SpriteName
        {
            get
            {
                return m_SpriteName;
            }
            set
            {
                // The stored name is what LoadImage returns; a null or empty result also clears
                // the sprite, so nothing is drawn.
                m_SpriteName = DorsaVelManager.LoadImage(this, value);
                if (string.IsNullOrEmpty(m_SpriteName))
                {
                    sprite = null;
                }
            }
        }

        /// <summary>
        /// Serialized and defaulting to true; code can only read it.
        /// </summary>
        [SerializeField] bool m_IsDynamic = true;
        public bool IsDynamic
        {
            get
            {
                return m_IsDynamic;
            }
        }

        public override Texture mainTexture
        {
            get
            {
                if (sprite == null)return null;
                else return base.mainTexture;
            }
        }
        public override Material materialForRendering
        {
            get
            {
                if (sprite == null)return null;
                else return base.materialForRendering;
            }
        }
    }
}
