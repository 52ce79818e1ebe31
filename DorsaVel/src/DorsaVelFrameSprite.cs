using UnityEngine;
using System;

namespace DorsaVel
{
    /// <summary>
    /// Plays a frame animation by setting sprite names on a DorsaVelImage on the same object.
    /// </summary>
    public class DorsaVelFrameSprite : MonoBehaviour
    {
        [Serializable]
        public struct FrameSprite
        {
            [SerializeField]public string spriteName;
            [SerializeField]public float time;
        }

        [SerializeField] FrameSprite[] m_Sprites;
        [NonSerialized] int m_SpriteIndex = 0;
        [NonSerialized] float m_NextTime = 0f;
        [NonSerialized] bool m_IsUpdating = true;
        [NonSerialized] DorsaVelImage m_Image;

        public FrameSprite[] Sprites { get{return m_Sprites;} set { m_Sprites = value; } }
        public DorsaVelImage Target
        {
            get
            {
                if (m_Image == null)m_Image = GetComponent<DorsaVelImage>();
                return m_Image;
            }
        }
        public bool IsUpdating { get { return m_IsUpdating; } set { m_IsUpdating = value; } }
        
        void Update()
        {
            if (m_IsUpdating)
            {
                // Each frame is shown for its own time; the first one shows as soon as Time.time
                // passes 0.
                if (Time.time <= m_NextTime) return;
                if (m_Sprites == null || m_Sprites.Length == 0) return;

                // Wraps back to the first frame after the last, so the sequence loops.
                if (m_SpriteIndex >= m_Sprites.Length)m_SpriteIndex = 0;

                var item = m_Sprites[m_SpriteIndex];
                // A frame with an empty name is skipped without setting a delay, so the next frame
                // follows on the next Update.
                if (!string.IsNullOrEmpty(item.spriteName))
                {
                    Target.SpriteName = item.spriteName;
                    m_NextTime = Time.time + item.time;
                }

                m_SpriteIndex += 1;
            }
        }

        /// <summary>
        /// Replaces every frame with an equal spaceTime; the current index is kept, and the wrap
        /// check resets it once it reaches or passes the new length.
        /// </summary>
        public void Set(string[] sprites, float spaceTime)
        {
            m_Sprites = new FrameSprite[sprites.Length];
            FrameSprite sprite;
            for (int i=0;i<sprites.Length;i++)
            {
                sprite = new FrameSprite();
                sprite.spriteName = sprites[i];
                sprite.time = spaceTime;
                m_Sprites[i] = sprite;
            }
        }
    }
}
