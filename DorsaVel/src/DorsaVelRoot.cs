/*
 * Publishes itself as Inst in Awake, where it also sizes the root canvas and the camera; Inst
 * stays null until then.
 */
using UnityEngine;

namespace DorsaVel
{
    /// <summary>
    /// The root of the GUI: its canvas and camera, and the design size grown on one axis to match
    /// the screen's aspect.
    /// </summary>
    public class DorsaVelRoot : MonoBehaviour
    {
        private static DorsaVelRoot m_Inst;

        [SerializeField]
        private DorsaVelCanvas m_RootCanvas;

        [SerializeField]
        private Camera m_Camera;

        [SerializeField]
        private float m_StandardWidth = 1280;

        [SerializeField]
        private float m_StandardHeight = 720;

        public static DorsaVelRoot Inst { get { return m_Inst; } }
        public DorsaVelCanvas RootCanvas { get { return m_RootCanvas; } }
        public Camera Camera { get { return m_Camera; } }
        public float StandardWidth { get { return m_StandardWidth; } }
        public float StandardHeight { get { return m_StandardHeight; } }

        private float Ratio
        {
            // Ratio above 1 means the screen is narrower than the design. Design 1280x720 on
            // 1440x720 gives Ratio 0.889, so Width is 1440 and Height is 720; on 1080x2340 Ratio
            // is 3.85, so Width is 1280 and Height about 2773.
            get { return (m_StandardWidth / m_StandardHeight) / ((float)Screen.width / Screen.height); }
        }

        public float Width { get { return Ratio > 1 ? m_StandardWidth : m_StandardWidth / Ratio; } }
        public float Height { get { return Ratio > 1 ? m_StandardHeight * Ratio : m_StandardHeight; } }
        public Vector2 Size { get { return new Vector2(Width, Height); } }

        void Awake()
        {
            m_Inst = this;
            m_RootCanvas.CachedTran.sizeDelta = Size;
            // An orthographic size is half the visible height, so the camera shows exactly Height
            // units.
            m_Camera.orthographicSize = Height / 2;
        }
    }
}
