/*
 * Keeps a single loading screen alive. Show creates the root canvas from Resources on first use
 * and fits camera and canvas to the screen against a 750 by 1334 reference. LoadUI then attaches a
 * LoadingAlertUI child, and static methods forward progress reports and error dialogs to it. Show
 * must run before LoadUI, and both must run before RefreshProgress, the error methods and
 * HideCheckBox, because these reach the instance and its child directly. Hide fades and destroys
 * the root only when the bar reads 100; otherwise it marks the child done, and the child calls
 * Hide again after its buffers drain.
 */
using System.IO;

using UnityEngine;

using DG.Tweening;

namespace Plugin
{
    public class LoadingUI : MonoBehaviour
    {
        /// <summary>
        /// Default grows one side of the reference area to match the screen. Stretch keeps 750 by
        /// 1334 and scales the transform along one axis instead.
        /// </summary>
        public enum AdaptionType
        {
            Default,
            Stretch, //挤压
        }
        public enum ProgressType
        {
            Checker,
            DownLoad,
            Loading,
        }

        /// <summary>
        /// Resources paths for the root canvas and for the prefab holding LoadingAlertUI;
        /// PREFAB_NAME is the asset name inside the bundle.
        /// </summary>
        private static readonly string ROOT_CANVAS_PATH = "Loading/Loading";
        public static readonly string PREFAB_PATH = "Loading/LoadingPrefab";
        private static readonly string PREFAB_NAME = "LoadingPrefab";

        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private Camera m_Camera;

        [SerializeField]
        private AdaptionType m_Adaption = AdaptionType.Default;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        
        /// <summary>
        /// The single live instance. Unity reports it as null after setUnActivity destroys it, so
        /// the next Show builds a fresh one.
        /// </summary>
        private static LoadingUI m_Inst;
        
        private LoadingAlertUI m_AlertUI;

        /// <summary>
        /// Canvas size in reference units, set by InitCamera.
        /// </summary>
        public float Width
        {
            get;
            private set;
        }

        public float Height
        {
            get;
            private set;
        }

        public Vector2 Size
        {
            get
            {
                return new Vector2(Width, Height);
            }
        }
        //use this for initialization
        private void InitCamera()
        {
            // Example with Default on a 1080x2340 screen: aspect 0.4615 is below 750/1334 =
            // 0.5622, so ratio is 1.218, the orthographic size becomes 812.5 and the canvas 750 by
            // 1625. On 1536x2048, aspect 0.75 gives ratio about 0.75, the size stays 667 and the
            // canvas becomes about 1000 by 1334.
            int width = Screen.width;
            int height = Screen.height;

            float scaleWidth = 750;
            float scaleHeight = 1334;

            RectTransform rectTrans = m_Canvas.gameObject.GetComponent<RectTransform>();

            float orthographicSize = scaleHeight / 2;
            float aspectScale = scaleWidth / scaleHeight;
            float aspect = (float)width / height;
            float ratio = aspectScale / aspect;
            // Screens narrower than the reference keep the 750 width and grow the height. Wider
            // ones keep the 1334 height and grow the width.
            if (aspect < aspectScale)
            {
                m_Camera.orthographicSize = ratio * orthographicSize;
                switch (m_Adaption)
                {
                    case AdaptionType.Default:
                        Width = scaleWidth;
                        Height = scaleHeight * ratio;
                        break;

                    case AdaptionType.Stretch:
                        Width = scaleWidth;
                        Height = scaleHeight;
                        transform.localScale = new Vector3(1f, ratio, 1f);
                        break;
                }
            }
            else
            {
                m_Camera.orthographicSize = orthographicSize;
                switch (m_Adaption)
                {
                    case AdaptionType.Default:
                        Width = scaleWidth / ratio;
                        Height = scaleHeight;
                        break;

                    case AdaptionType.Stretch:
                        Width = scaleWidth;
                        Height = scaleHeight;
                        transform.localScale = new Vector3(1f / ratio, 1f, 1f);
                        break;
                };
            }
            rectTrans.sizeDelta = Size;
        }

        public static void Show()
        {
            if (m_Inst == null)
            {
                GameObject obj = Instantiate<GameObject>(Resources.Load<GameObject>(ROOT_CANVAS_PATH));
                m_Inst = obj.GetComponent<LoadingUI>();
                m_Inst.InitCamera();
            }
            else
            {
                // Killing the fade without completing it skips the destroy callback, so Show
                // cancels a Hide in progress and restores full opacity.
                m_Inst.m_CanvasGroup.DOKill(false);
                m_Inst.m_CanvasGroup.alpha = 1;
            }

            // Activates the GameObject when the component is not active and enabled.
            if (!m_Inst.isActiveAndEnabled)
                m_Inst.gameObject.SetActive(true);
        }
        private static void setUnActivity()
        {
            if (m_Inst != null)
            {
                // Destroys the whole root, alert child included. A later Show creates an instance
                // without an alert UI, so LoadUI must run again.
                DestroyImmediate(m_Inst.gameObject);
            }
        }
        public static void Hide(float dura = 0.4f, float delay = 0f)
        {
            if (m_Inst != null)
            {
                // The exact comparison with 100 works because SetProgressData stores whole numbers
                // capped at 100.
                if (m_Inst.m_AlertUI.GetCurProgressNum() == 100)
                {
                    // A dura of 0 or less destroys at once; delay is applied only when positive.
                    if (dura > 0)
                    {
                        Tween tw = m_Inst.m_CanvasGroup.DOFade(0, dura).SetEase(Ease.Linear);
                        if (delay > 0)
                            tw.SetDelay(delay);

                        tw.OnComplete(setUnActivity);
                    }
                    else
                        setUnActivity();
                }
                else
                    m_Inst.m_AlertUI.isDone = true;
            }
        }

        //调用该方法前，确认资源是否存在于persistentDataPath中
        public static void LoadUI(string persistentDataPath, bool isFromResources = true)
        {
            // Needs Show to have run first, since this goes through the instance.
            m_Inst.doShowLoadUi(persistentDataPath, isFromResources);
        }

        private void doShowLoadUi(string persistentDataPath, bool isFromResources)
        {
            // Only the first call builds the alert UI; later calls return at once.
            if (m_AlertUI != null)
                return;
            isFromResources = true;
            GameObject prefab = null;
            if (isFromResources)
            {
                prefab = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(PREFAB_PATH));
            }
            else
            {
                bool isSuccess = true;
                // The bundle file is read from persistentDataPath under the lower-cased prefab
                // path plus ".bytes".
                string assetPath = Path.Combine(persistentDataPath, PREFAB_PATH.ToLower() + ".bytes");
                if (File.Exists(assetPath)) {
                    byte[] bytes = File.ReadAllBytes(assetPath);
                    if (bytes != null)
                    {
                        // After instantiating, the bundle is unloaded with false, which frees the
                        // bundle but keeps the created objects. Any failure along the way is
                        // logged and falls back to the Resources prefab.
                        AssetBundle assetBundle = AssetBundle.LoadFromMemory(bytes);
                        bytes = null;
                        if (assetBundle != null)
                        {
                            prefab = assetBundle.LoadAsset<GameObject>(PREFAB_NAME);
                            if (prefab != null)
                            {
                                prefab = GameObject.Instantiate<GameObject>(prefab);
                                assetBundle.Unload(false);
                            }
                            else
                            {
                                isSuccess = false;
                                assetBundle.Unload(false);
                                Debug.LogError("AssetBundle errot from cache: " + PREFAB_PATH);
                            }
                        }
                        else
                        {
                            isSuccess = false;
                            Debug.LogError("AssetBundle errot from cache: " + PREFAB_PATH);
                        }
                    }
                    else
                    {
                        isSuccess = false;
                        Debug.LogError("cont find asset from cache: " + PREFAB_PATH);
                    }
                }
                else
                {
                    isSuccess = false;
                    Debug.LogError("cont find asset from cache: " + PREFAB_PATH);
                }

                if (!isSuccess)
                    prefab = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(PREFAB_PATH));
            }
            // worldPositionStays false keeps the prefab's local layout under the canvas.
            prefab.transform.SetParent(m_Canvas.transform, false);
            LoadingAlertUI alertUi = prefab.GetComponent<LoadingAlertUI>();
            if (m_AlertUI != null)
            {
                m_AlertUI.CopyToNewAlertUI(alertUi);
                DestroyImmediate(m_AlertUI.gameObject);
            }
            m_AlertUI = alertUi;

        }


        public static void RefreshProgress(ProgressType type, float progress, long curPro = 0, long maxPro = 0, int loadedNum = 0, int needNum = 0)
        {
            // Only queues the value in the alert UI's buffers, so the bar catches up over the
            // following frames.
            m_Inst.m_AlertUI.RefreshProgress(type, progress, curPro, maxPro, loadedNum, needNum);
        }

        public static LoadingAlertUI.AlertWaiting ErrorUpdateApp()
        {
            // Each error helper uses a key triple (base, base_sure, base_cancel) resolved from the
            // alert UI's JSON. Callers poll the returned handle for the player's choice.
            return m_Inst.m_AlertUI.ShowAlert("error_app", "error_app_sure", "error_app_cancel");
        }

        public static LoadingAlertUI.AlertWaiting ErrorDownVersion()
        {
            return m_Inst.m_AlertUI.ShowAlert("error_version", "error_version_sure", "error_version_cancel");
        }

        public static LoadingAlertUI.AlertWaiting ErrorDownFileList()
        {
            return m_Inst.m_AlertUI.ShowAlert("error_fileList", "error_fileList_sure", "error_fileList_cancel");
        }

        public static LoadingAlertUI.AlertWaiting ErrorDownAsset()
        {
            return m_Inst.m_AlertUI.ShowAlert("error_asset", "error_asset_sure", "error_asset_cancel");
        }

        public static LoadingAlertUI.AlertWaiting ErrorServerList()
        {
            return m_Inst.m_AlertUI.ShowAlert("error_servList", "error_servList_sure", "error_servList_cancel");
        }

        public static void HideCheckBox()
        {
            // Closes the dialog and releases any waiter with PressType.None.
            m_Inst.m_AlertUI.HideAlert();
        }
    }
}
