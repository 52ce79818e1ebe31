/*
 * Sets up the app and hands control to a plugin loaded by reflection. Awake shows a dark cover and
 * the loading UI and sets screen, frame-rate and orientation options. Start records the persistent
 * data path, sends every Unity log message to per-weekday files, and compares the packaged Version
 * resource with a cached Version.txt and the res.timesnap collection. From that comparison it
 * decides whether the loading UI checks for a patch and where the Utility assembly comes from. It
 * then starts Utility.LoadingPlugin with the shared m_JsonData and the collection. Start reads
 * m_IsUseDll and m_Dark, which Awake sets.
 */
using UnityEngine;
using System.IO;
using System;
using Plugin;

public class GameLogic : MonoBehaviour
{
    private string m_PersistentDataPath;
    private bool m_IsUseDll;
    private GameObject m_Dark;

    /// <summary>
    /// Start fills this with persistentDataPath, isUseDll, resVersion and cachedVersion before
    /// passing it by ref to the plugin.
    /// </summary>
    private LitJson.JsonData m_JsonData = new LitJson.JsonData();

    void checkResolution()
    {
        int width = Screen.width;
        int height = Screen.height;

        // The resolution is only ever reduced, never raised. For example, 1080x1920 gives
        // min(0.694, 0.695) = 0.694, so width becomes 750 and height rounds to 1333, then 1334.
        // Screens already within 750x1334 give a scale of at least 1 and are left unchanged.
        float scale = Math.Min(750.0f / width, 1334.0f / height);
        if (scale < 1.0f)
        {
            width = Mathf.RoundToInt(width * scale);
            // Odd dimensions are bumped up by one so both sides end up even.
            width = (width % 2 != 0) ? (width + 1) : width;
            height = Mathf.RoundToInt(height * scale);
            height = (height % 2 != 0) ? (height + 1) : height;
            Screen.SetResolution(width, height, true);
        }
    }

    void checkRotation()
    {
        // Auto-rotation is allowed, but only between the two portrait orientations.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
    }

    void ShowDark()
    {
        m_Dark = Instantiate(Resources.Load<GameObject>("Loading/DarkCover"));
    }

    void Awake()
    {
        ShowDark();
        LoadingUI.Show();

        DontDestroyOnLoad(gameObject);
        QualitySettings.SetQualityLevel(0);
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        checkResolution();
        checkRotation();

        m_IsUseDll = true;

        Debug.Log("GAME_LOAD_DLL");
    }

    // 保存一份持久化目录，让dll可以取得该目录
    void savePersistentDataPath()
    {
        // The value is written to PlayerPrefs only when none exists, so later launches keep
        // reusing the first path that was recorded.
        string path = PlayerPrefs.GetString("_PersistentDataPath", string.Empty);
        if (string.IsNullOrEmpty(path))
        {
            PlayerPrefs.SetString("_PersistentDataPath", Application.persistentDataPath);
            path = PlayerPrefs.GetString("_PersistentDataPath", Application.persistentDataPath);
        }
        m_PersistentDataPath = path;
    }

    void Start()
    {
        savePersistentDataPath();

        // This is registered after the path is known, because LogInfo builds its folders from
        // m_PersistentDataPath.
        Application.logMessageReceived += LogCallBack;

        m_JsonData["persistentDataPath"] = m_PersistentDataPath;
        m_JsonData["isUseDll"] = m_IsUseDll;

        // 读取版本信息
        TextAsset versionText = Resources.Load<TextAsset>("Version");
        // The Version resource must exist and hold MainVersion and AssetVersion. The text is read
        // before the asset is unloaded, and the same string is written out below.
        string str = versionText.text;
        Resources.UnloadAsset(versionText);

        LitJson.JsonData resVersion = LitJson.JsonMapper.ToObject(str);
        m_JsonData["resVersion"] = resVersion;

        int resMainVersion = resVersion["MainVersion"].ToInt32();
        int resAssetVersion = resVersion["AssetVersion"].ToInt32();

        // 创建持久化目录的版本文件
        string path = Path.Combine(m_PersistentDataPath, "Version.txt");
        LitJson.JsonData cachedVersion = null;
        bool writeResVersion = true;
        // The packaged version overwrites Version.txt when the file is missing, empty, or has a
        // lower MainVersion. In that last case cachedVersion still holds the old parsed values for
        // the rest of this run.
        if (File.Exists(path))
        {
            string cachedVersionText = File.ReadAllText(path);
            if (!string.IsNullOrEmpty(cachedVersionText))
            {
                cachedVersion = LitJson.JsonMapper.ToObject(cachedVersionText);
                if (resMainVersion <= cachedVersion["MainVersion"].ToInt32())
                {
                    writeResVersion = false;
                }
            }
            else
            {
                cachedVersion = resVersion;
            }
        }
        else
        {
            cachedVersion = resVersion;
        }

        if (writeResVersion)
        {
            File.WriteAllText(path, str);
        }

        m_JsonData["cachedVersion"] = cachedVersion;

        // 取出持久化目录的版本信息
        int cachedMainVersion = cachedVersion["MainVersion"].ToInt32();
        int cachedAssetVersion = cachedVersion["AssetVersion"].ToInt32();
        // 打开之前缓存在持久化目录的客户端版本控制表

        ResVersionControlCollection cachedCollection = readCachedCollection();

        // 有可能存在探测时文件还不存在可能不存在的情况，加上持久化版本号与安装包里的是一致的，直接不去更新而进入loading界面
        bool checkDownloadPatch = true;
        ResFileTimesnap timeSnap;
        // The patch check is skipped only when the cache is at least as new in MainVersion and
        // strictly newer in AssetVersion, and the collection has an entry for the loading prefab
        // at resAssetVersion. For example, packaged 1/5 with cached 1/7 skips the check only if
        // that entry exists.
        if (resMainVersion <= cachedMainVersion && resAssetVersion < cachedAssetVersion && cachedCollection.TryGetValue(LoadingUI.PREFAB_PATH, resAssetVersion, out timeSnap))
        {
            checkDownloadPatch = false;
        }
        LoadingUI.LoadUI(m_PersistentDataPath, checkDownloadPatch);
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Checker, 0, 0, 0, 0, 0);

        // 创建dll对象
        System.Reflection.Assembly assembly;
        ResFileTimesnap fileTimestamp;
        if (m_IsUseDll)
        {
            // The cached Utility DLL is chosen under the same version condition, and only when the
            // collection lists it. Otherwise the copy from Resources is loaded.
            if (resMainVersion <= cachedMainVersion && resAssetVersion < cachedAssetVersion)
            {
                if (cachedCollection.TryGetValue(AssemblyManager.UtilityDllPath, resAssetVersion, out fileTimestamp))
                {
                    assembly = AssemblyManager.Get(m_PersistentDataPath, "Utility", AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Cached);
                }
                else
                {
                    assembly = AssemblyManager.Get(m_PersistentDataPath, "Utility", AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Resources);
                }
            }
            else
            {
                assembly = AssemblyManager.Get(m_PersistentDataPath, "Utility", AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Resources);
            }
        }
        else
        {
            assembly = AssemblyManager.Get(m_PersistentDataPath, "Utility", AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Dll);
        }

        // If the type is missing, the only result is an error log, and the loading plugin never
        // starts.
        System.Type type = assembly.GetType("Utility.LoadingPlugin");
        if (type != null)
        {
            IGamePlugin loading = (IGamePlugin)System.Activator.CreateInstance(type);
            loading.Start(gameObject, ref m_JsonData, cachedCollection, null);
        }
        else
        {
            Debug.LogError("Load Utility Dll error!!!!, m_IsUseDll: " + m_IsUseDll);
        }

        if (m_Dark != null)
        {
            // The cover is destroyed after a 0.2 second delay.
            Destroy(m_Dark, 0.2f);
        }
    }

    ResVersionControlCollection readCachedCollection()
    {
        ResVersionControler cachedControler = new ResVersionControler();

        // 打开之前缓存在持久化目录的客户端版本控制表
        // 如果存在，就把记录读出来
        string path = Path.Combine(m_PersistentDataPath, "res.timesnap");
        // When res.timesnap is absent, the collection is made from an empty controler.
        if (File.Exists(path))
        {
            byte[] bytes = File.ReadAllBytes(path);
            cachedControler.loadFromBytes(bytes);
        }
        return cachedControler.makeCollection();
    }

    void LogCallBack(string str, string stack, LogType logType)
    {
        if(stack != null)
        {
            // The stack trace is appended on a new line, so both are written together as one
            // entry.
            str = str + "\r\n" + stack;
        }
        LogInfo(str, logType);
    }

    void LogInfo(string str, LogType logType)
    {
        string path = Path.Combine(m_PersistentDataPath, "debug");
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);

        // LogType.Assert matches no case, so those messages go straight into the debug folder.
        switch (logType)
        {
            case LogType.Log:
                path = Path.Combine(path, "log");
                break;
            case LogType.Warning:
                path = Path.Combine(path, "warning");
                break;
            case LogType.Error:
            case LogType.Exception:
                path = Path.Combine(path, "error");
                break;
        }

        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);

        // Each weekday gets its own file, for example Monday.txt, so at most seven files per type
        // rotate.
        path = Path.Combine(path, DateTime.Now.DayOfWeek.ToString() + ".txt");

        if (File.Exists(path))
        {
            DateTime fileWriteTime = File.GetLastWriteTime(path);

            // TimeSpan.Days is whole days, so this truncates only once two or more full days have
            // passed. The same weekday's file from a week earlier (Days = 7) is restarted, while
            // writes made on the same day are appended.
            if ((DateTime.Now - fileWriteTime).Days > 1)
            {
                File.WriteAllText(path, str + "\r\n");
            }
            else
            {
                File.AppendAllText(path, str + "\r\n");
            }
        }
        else
        {
            File.AppendAllText(path, str + "\r\n");
        }
    }
}
