/*
 * Drives the loading screen's progress bar, status line, rotating tips and a confirm/cancel
 * dialog, with texts looked up by key in a JSON text asset. Callers push progress values through
 * RefreshProgress into one of three buffers: check, download and loading. Each frame, Update shows
 * a random tip once its interval has passed and lets OnUpdateProgress move the slider from one
 * buffer. When LoadingUI.Hide has set isDone and every buffer is drained, control goes back to
 * LoadingUI.Hide for the fade-out. ShowAlert returns an AlertWaiting handle that the dialog's
 * buttons mark as answered, for callers to poll.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Plugin
{
    public class LoadingAlertUI : MonoBehaviour
    {
        /// <summary>
        /// JSON holding the UI texts by key, an optional "Tips" array and an optional
        /// "TipsSpaceTime" in seconds.
        /// </summary>
        [SerializeField]
        private TextAsset m_JsonAsset;

        [SerializeField]
        private Slider m_Slider;

        [SerializeField]
        private Text m_Notice;

        [SerializeField]
        private Text m_Pro;

        [SerializeField]
        private Text m_Tips;

        [SerializeField]
        private GameObject m_AlertRoot;

        [SerializeField]
        private Text m_AlertContent;

        [SerializeField]
        private Button m_SureBtn;

        [SerializeField]
        private Text m_SureText;

        [SerializeField]
        private Button m_CancelBtn;

        [SerializeField]
        private Text m_CancelText;

        /// <summary>
        /// Handle for the dialog now shown. ShowAlert replaces it, HideAlert clears it and
        /// CopyToNewAlertUI passes it on.
        /// </summary>
        private AlertWaiting m_AlertWaiting;


        private JsonData m_Json;

        /// <summary>
        /// Stays null when the JSON has no "Tips" array or an empty one, which makes UpdateNotice
        /// do nothing.
        /// </summary>
        private string[] m_NoticeTexts;
        private float m_TipsSpaceTime = 5f;
        /// <summary>
        /// Starts at 0, so the first UpdateNotice call, made in Init, shows a tip at once.
        /// </summary>
        private float m_NextNoticeUpdateTime = 0;
        private System.Random m_Random = new System.Random();
        /// <summary>
        /// Target fractions in 0..1, kept per phase. OnUpdateProgress reads only the last entry of
        /// checkList and loadingList, while downloadQueue is replayed entry by entry.
        /// </summary>
        private List<float> checkList = new List<float>();
        private Queue<ProgressData> downloadQueue = new Queue<ProgressData>();
        private List<float> loadingList = new List<float>();


        /// <summary>
        /// LoadingUI.Hide sets this when the bar is below 100. UpdateProgress then retries the hide
        /// once every buffer is empty.
        /// </summary>
        public bool isDone = false;
        private bool isLoading = false;



        /// <summary>
        /// Runs once, guarded by m_IsInit. It is called from Start and from each public entry
        /// point, so those work even before Unity calls Start on this component.
        /// </summary>
        private void Init()
        {
            if (m_IsInit)
            {
                return;
            }

            m_IsInit = true;

            // Both buttons close the dialog first and then record the answer on the current
            // handle, if there is one.
            m_SureBtn.onClick.AddListener(() =>
            {
                m_AlertRoot.SetActive(false);
                if (m_AlertWaiting != null)
                    m_AlertWaiting.OnSure();
            });

            m_CancelBtn.onClick.AddListener(() =>
            {
                m_AlertRoot.SetActive(false);
                if (m_AlertWaiting != null)
                    m_AlertWaiting.OnCancel();
            });

            m_AlertRoot.SetActive(false);

            m_Json = JsonMapper.ToObject(m_JsonAsset.text);

            if (m_Json.Contains("Tips"))
            {
                JsonData tipsJson = m_Json["Tips"];
                int tipsCount = tipsJson.Count;
                if (tipsCount > 0)
                {
                    m_NoticeTexts = new string[tipsCount];
                    for (int i = 0; i < tipsCount; i++)
                    {
                        m_NoticeTexts[i] = tipsJson[i].ToString();
                    }
                }
            }
            if (m_Json.Contains("TipsSpaceTime"))
            {
                // When the key is absent, the 5 second default is kept.
                m_TipsSpaceTime = m_Json["TipsSpaceTime"].ToFloat();
            }
            UpdateNotice(Time.time);
            // The status line starts with the check-phase text.
            SetTextData(LoadingUI.ProgressType.Checker);
        }

        void Start()
        {
            Init();
        }


        /// <summary>
        /// A missing key is logged and the key itself is returned, so the label shows the key
        /// instead of failing.
        /// </summary>
        private string GetText(string key)
        {
            if (m_Json.Contains(key))
            {
                return m_Json[key].ToString();
            }
            else
            {
                Debug.LogError("GetText error!! " + key);
                return key;
            }
        }

        /// <summary>
        /// Shows a uniformly random tip, possibly the same one again, at most once per
        /// m_TipsSpaceTime seconds. For example, with the default 5 and a call at time 12, the next
        /// change comes on the first frame at or after 17.
        /// </summary>
        private void UpdateNotice(float now)
        {
            if (m_NoticeTexts != null && m_NextNoticeUpdateTime <= now)
            {
                m_NextNoticeUpdateTime = now + m_TipsSpaceTime;
                int index = m_Random.Next(0, m_NoticeTexts.Length);
                m_Notice.text = m_NoticeTexts[index];
            }
        }

        private void UpdateProgress(float now)
        {
            OnUpdateProgress(now);
            // isDone is reset here, so Hide is retried once per drain. If the bar is still below
            // 100, Hide sets isDone again and the retry repeats on a later frame.
            if (isDone && checkList.Count == 0 && downloadQueue.Count == 0 && loadingList.Count == 0)
            {
                LoadingUI.Hide(0.4f, 0.1f);
                isDone = false;
            }
        }

        /// <summary>
        /// Serves one source per frame in priority order: check values, then download snapshots,
        /// then loading values; isInVerify stays true until one has run.
        /// </summary>
        private void OnUpdateProgress(float nowTime)
        {
            // The slider holds 0..100, so currNum is the bar as a fraction; a value of 40 gives
            // 0.4.
            var currNum = m_Slider.value / 100;
            var isInVerify = true;
            if (checkList != null && isInVerify)
            {
                if (checkList.Count > 0)
                {
                    var maxQue = checkList[checkList.Count - 1];

                    // While another buffer also has entries, the check phase steps past its target
                    // and then clears itself, which gives the other buffer its turn.
                    if (IsWaitingUpdate())
                    {
                        // nowTime comes from Time.time in the same frame, so Time.time - nowTime
                        // is 0 and the step is its lower bound. That is 0.1 here and in the
                        // loading phase, and 0.05 when the check phase runs alone. For example,
                        // 0.4 becomes 0.5, shown as 50%.
                        var curProgress = currNum + Mathf.Max(Mathf.Min(Time.time - nowTime, 0.15f), 0.1f);
                        SetProgressData(curProgress);

                        if (curProgress >= maxQue)
                            checkList.Clear();
                    }
                    else
                    {
                        // When it is the only buffer with entries, the check phase sets the bar to
                        // its last target without clearing. Its entries therefore keep priority
                        // until another buffer gets entries.
                        if (currNum >= maxQue)
                            SetProgressData(maxQue);
                        else
                        {
                            var curProgress = currNum + Mathf.Max(Mathf.Min(Time.time - nowTime, 0.1f), 0.05f);
                            SetProgressData(curProgress);
                        }
                    }
                    isInVerify = false;
                }
            }
            if (isInVerify && downloadQueue.Count > 0)
            {
                // Download snapshots are applied as reported, one per frame, so a burst of reports
                // plays out over several frames.
                ProgressData tmpQue = downloadQueue.Dequeue();
                SetProgressData(tmpQue.progress);
                isInVerify = false;
                // currNum is the bar before this frame's update. The loading text appears only
                // when the last snapshot has been consumed and the bar was already full; otherwise
                // the counts are shown, as in " (3/10)".
                if (downloadQueue.Count <= 0 && currNum >= 1)
                    SetTextData(LoadingUI.ProgressType.Loading);
                else
                    SetTextData(LoadingUI.ProgressType.DownLoad, tmpQue.loadedNum, tmpQue.needNum);
            }
            if (isInVerify && loadingList.Count > 0)
            {
                if (!isLoading)
                {
                    SetTextData(LoadingUI.ProgressType.Loading);
                    isLoading = false;
                }
                // As with checks, only the newest loading target matters. Unlike checks, reaching
                // it clears the list even when no other buffer is pending.
                var maxQue = loadingList[loadingList.Count - 1];

                if (IsWaitingUpdate())
                {
                    var curProgress = currNum + Mathf.Max(Mathf.Min(Time.time - nowTime, 0.15f), 0.1f);
                    SetProgressData(curProgress);
                    if (curProgress >= maxQue)
                        loadingList.Clear();
                }
                else
                {
                    if (currNum >= maxQue)
                    {
                        loadingList.Clear();
                        SetProgressData(maxQue);
                    }
                    else
                    {
                        var curProgress = currNum + Mathf.Max(Mathf.Min(Time.time - nowTime, 0.15f), 0.1f);
                        SetProgressData(curProgress);
                    }
                }
                isInVerify = false;
            }


        }

        private void SetProgressData(float value)
        {
            if (m_Slider != null)
            {
                // Converts to percent, rounds to a whole number and caps at 100. For example,
                // 0.456 gives 46 and "46%", and steps past 1.0 end at 100.
                double result = System.Math.Min(System.Math.Round(value * 100), 100);
                m_Slider.value = (float)result;
                m_Pro.text = string.Format("{0}%", result);
            }
        }

        private void SetTextData(LoadingUI.ProgressType curType, int loadedNum = 0, int needNum = 0)
        {
            // Texts come from the keys loading_checker, loading_downLoad and loading_loading.
            if (m_Tips == null)
                return;
            switch (curType)
            {
                case LoadingUI.ProgressType.Checker:
                    m_Tips.text = GetText("loading_checker");
                    break;
                case LoadingUI.ProgressType.DownLoad:
                    m_Tips.text = GetText("loading_downLoad") + string.Format(" ({0}/{1})", loadedNum, needNum);
                    break;
                case LoadingUI.ProgressType.Loading:
                    m_Tips.text = GetText("loading_loading");
                    break;
            }
        }

        /// <summary>
        /// curNum and maxNum are kept only for download entries, as the counts shown next to the
        /// download text.
        /// </summary>
        private void SetQueueData(LoadingUI.ProgressType type, float progressNum, int curNum = 0, int maxNum = 0)
        {
            switch (type)
            {
                case LoadingUI.ProgressType.Checker:
                    checkList.Add(progressNum);
                    break;
                case LoadingUI.ProgressType.DownLoad:
                    ProgressData data = new ProgressData()
                    {
                        progress = progressNum,
                        loadedNum = curNum,
                        needNum = maxNum
                    };
                    downloadQueue.Enqueue(data);
                    break;
                case LoadingUI.ProgressType.Loading:
                    loadingList.Add(progressNum);
                    break;
            }
        }

        /// <summary>
        /// True when at least two of the three buffers have entries. This makes the check and
        /// loading phases advance by fixed steps instead of settling on their target.
        /// </summary>
        private bool IsWaitingUpdate()
        {
            var listNum = 0;
            if (checkList.Count > 0)
                listNum++;
            if (downloadQueue.Count > 0)
                listNum++;
            if (loadingList.Count > 0)
                listNum++;

            return listNum > 1;
        }

        void Update()
        {
            float nowTime = Time.time;
            UpdateNotice(nowTime);
            UpdateProgress(nowTime);
        }

        /// <summary>
        /// Flushes any earlier unanswered handle, so its waiter sees IsDone with PressType.None. A
        /// null or empty cancelKey hides the cancel button. The new handle becomes done when a
        /// button is pressed, when HideAlert runs, or when another ShowAlert replaces it.
        /// </summary>
        public AlertWaiting ShowAlert(string contentKey, string sureBtnKey, string cancelKey = null)
        {
            Init();
            if (m_AlertWaiting != null)
                m_AlertWaiting.Flush();

            m_AlertWaiting = new AlertWaiting();
            m_AlertRoot.SetActive(true);
            if (string.IsNullOrEmpty(cancelKey))
            {
                m_CancelBtn.gameObject.SetActive(false);
            }
            else
            {
                m_CancelBtn.gameObject.SetActive(true);
                m_CancelText.text = GetText(cancelKey);
            }
            string content = GetText(contentKey);
            m_AlertContent.text = content;
            m_SureText.text = GetText(sureBtnKey);
            Debug.LogError("ShowAlert: " + content);
            return m_AlertWaiting;
        }

        /// <summary>
        /// Flushes and drops the current handle, which releases an unanswered waiter with
        /// PressType.None.
        /// </summary>
        public void HideAlert()
        {
            Init();
            if (m_AlertWaiting != null)
            {
                m_AlertWaiting.Flush();
                m_AlertWaiting = null;
            }
            m_AlertRoot.SetActive(false);
        }

        public void RefreshProgress(LoadingUI.ProgressType type, float progress, long curPro = 0, long maxPro = 0, int loadedNum = 0, int needNum = 0)
        {
            Init();
            // The value is only clamped to 0..1 and queued here; the bar moves later, in Update.
            progress = Mathf.Clamp01(progress);
            SetQueueData(type, progress, loadedNum, needNum);
        }

        public float GetCurProgressNum()
        {
            // Percent in 0..100, which LoadingUI.Hide compares against 100.
            return m_Slider.value;
        }


        /// <summary>
        /// Moves the dialog state, its handle and the bar and label texts to a replacement
        /// instance, so a waiter polling the old handle is still answered by the new buttons.
        /// </summary>
        public void CopyToNewAlertUI(LoadingAlertUI newAlert)
        {
            // Initialised first, so that its Start later neither hides the alert nor resets the texts.
            newAlert.Init();
            if (m_AlertRoot.activeSelf)
            {
                newAlert.m_AlertRoot.SetActive(true);
                newAlert.m_AlertContent.text = m_AlertContent.text;
                newAlert.m_SureText.text = m_SureText.text;
                if (m_CancelBtn.gameObject.activeSelf)
                {
                    newAlert.m_CancelText.text = m_CancelText.text;
                }
                else
                {
                    newAlert.m_CancelBtn.gameObject.SetActive(false);
                }
                newAlert.m_AlertWaiting = m_AlertWaiting;
            }
            newAlert.m_Slider.value = m_Slider.value;
            newAlert.m_Pro.text = m_Pro.text;
            newAlert.m_Notice.text = m_Notice.text;
            newAlert.m_Tips.text = m_Tips.text;
        }

        private bool m_IsInit = false;

        /// <summary>
        /// A single-answer holder: the first of OnSure, OnCancel or Flush sets IsDone. A Flush
        /// after an answer leaves that answer in place, while OnSure and OnCancel overwrite it.
        /// </summary>
        public class AlertWaiting
        {
            public enum PressType
            {
                None,
                Sure,
                Cancel
            }

            bool m_IsDone = false;
            public bool IsDone
            {
                get { return m_IsDone; }
            }
            PressType m_PressType = PressType.None;
            public PressType pressType
            {
                get { return m_PressType; }
            }

            internal void OnSure()
            {
                m_IsDone = true;
                m_PressType = PressType.Sure;
            }

            internal void OnCancel()
            {
                m_IsDone = true;
                m_PressType = PressType.Cancel;
            }

            internal void Flush()
            {
                if (!m_IsDone)
                {
                    m_IsDone = true;
                    m_PressType = PressType.None;
                }
            }
        }
        /// <summary>
        /// One reported download step: the bar fraction plus the file counts shown in the status
        /// text.
        /// </summary>
        public class ProgressData
        {
            public float progress = 0f;
            public int loadedNum = 0;
            public int needNum = 0;
        }
    }
}
