// Stand-in for the Unity engine (not Unity's code): application, screen, time, logging,
// PlayerPrefs and the plain components (camera, canvas, renderers) that this project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Set by the host's part, as the device gives it to the engine.</summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(Environment.CurrentDirectory, "persistent");
        /// <summary>
        /// Fixed at true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message);
            LogCallback call = logMessageReceived;
            if (call != null)
            {
                // The stack trace argument is always empty in this stub, whereas Unity passes the
                // trace it captured for the message.
                call(message, "", type);
            }
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            targetFrameRate = -1;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(Convert.ToString(message), LogType.Log); }
        public static void LogWarning(object message) { Application.Log(Convert.ToString(message), LogType.Warning); }
        public static void LogError(object message) { Application.Log(Convert.ToString(message), LogType.Error); }
        public static void LogException(Exception exception) { Application.Log(exception.ToString(), LogType.Exception); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 750;
        public static int height { get; private set; } = 1334;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// The fullscreen argument is ignored here; only width and height are stored.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class QualitySettings
    {
        static int s_Level = 2;

        public static void SetQualityLevel(int index)
        {
            s_Level = index;
        }

        public static int GetQualityLevel()
        {
            return s_Level;
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return s_Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            s_Values[key] = value;
        }

        public static void DeleteAll()
        {
            s_Values.Clear();
        }
    }

    /// <summary>An orthographic camera: one world unit is Screen.height / (2 * orthographicSize)
    /// pixels, the camera's position at the screen's centre.</summary>
    public class Camera : Behaviour
    {
        [SerializeField]
        float m_OrthographicSize = 5f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        float PixelsPerUnit { get { return Screen.height / (2 * m_OrthographicSize); } }

        /// <summary>
        /// Only the camera's position is used here: its rotation and scale are ignored and there is
        /// no perspective projection, unlike Unity's Camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(d.x * PixelsPerUnit + Screen.width / 2f, d.y * PixelsPerUnit + Screen.height / 2f, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 d = new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit, (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
            return transform.position + d;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            localPoint = rect.InverseTransformPoint(world);
            // Always true here; Unity returns false when the screen point's ray does not meet the
            // rectangle's plane.
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
            return rect.rect.Contains(local);
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace,
    }

    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4,
        Normal = 8,
        Tangent = 16,
    }

    public class Canvas : Behaviour
    {
        [SerializeField]
        RenderMode m_RenderMode;
        [SerializeField]
        Camera m_Camera;
        [SerializeField]
        int m_SortingOrder;
        [SerializeField]
        string m_SortingLayerName = "Default";

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }

        /// <summary>The canvas nearest the hierarchy's root; a nested canvas takes its render mode
        /// and camera.</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }
        public int sortingLayerID { get; set; }
        public int cachedSortingLayerValue { get { return sortingLayerID; } }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public float normalizedSortingGridSize { get; set; } = 0.1f;
        public bool overridePixelPerfect { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        public float planeDistance { get; set; } = 100f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public int renderOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public int targetDisplay { get; set; }

        /// <summary>
        /// Does nothing here; Unity brings every canvas's layout and geometry up to date at this
        /// call.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }

        public static Material GetDefaultCanvasMaterial()
        {
            return Material.Default;
        }

        public static Material GetETC1SupportedCanvasMaterial()
        {
            return Material.Default;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public class Animator : Behaviour
    {
        public string CurrentState { get; private set; }

        /// <summary>
        /// Only records the name in CurrentState; no state machine or clip runs, unlike Unity's
        /// Animator.
        /// </summary>
        public void Play(string stateName)
        {
            CurrentState = stateName;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        string m_SortingLayerName = "Default";
        [SerializeField]
        int m_SortingOrder;

        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        [SerializeField]
        float m_Duration = 5f;
        [SerializeField]
        float m_StartDelay;
        [SerializeField]
        float m_StartLifetime = 5f;

        public bool isPlaying { get; private set; }

        public MainModule main { get { return new MainModule(this); } }

        /// <summary>
        /// Play and Stop only flip isPlaying: nothing is emitted or simulated, and the duration
        /// never ends playback by itself as it does in Unity.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>Reads and writes the system it came from, as the engine's module does.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public float startDelayMultiplier { get { return m_System.m_StartDelay; } set { m_System.m_StartDelay = value; } }
            public float startLifetimeMultiplier { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
        }
    }

    /// <summary>No asset bundles exist under the stand-in: loading one gives null.</summary>
    public sealed class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];

        /// <summary>
        /// Alpha is blended from the colour keys' own alpha; Unity's Gradient takes alpha from
        /// separate alpha keys, which this stub lacks.
        /// </summary>
        public Color Evaluate(float time)
        {
            GradientColorKey[] keys = colorKeys;
            if (keys.Length == 0)
            {
                return Color.white;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    return Color.LerpUnclamped(keys[i - 1].color, keys[i].color, span <= 0 ? 1 : Mathf.Clamp01((time - keys[i - 1].time) / span));
                }
            }
            return time < keys[0].time ? keys[0].color : keys[keys.Length - 1].color;
        }
    }
}
