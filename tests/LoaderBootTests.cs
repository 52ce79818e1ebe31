/*
 * Drives the loader end to end under the test host. Each test calls Host.Start for a clean player
 * and folder, builds GameLogic or LoadingUI, advances frames with EnginePlayer.Run, and then
 * checks the state left behind. The private fields of LoadingUI and its alert are read through
 * Peek, so these tests depend on the UI's internal field names. The tests cover boot settings, the
 * choice between the cached and the built-in utility assembly, daily log files, screen and canvas
 * fitting, progress text, hide and show timing, and the alert dialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Plugin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LoaderBootTests
{
    /// <summary>
    /// Adding the GameLogic component is the whole boot, and the first frames run only when a test
    /// calls EnginePlayer.Run.
    /// </summary>
    static GameLogic Boot()
    {
        return new GameObject("GameLogic").AddComponent<GameLogic>();
    }

    /// <summary>
    /// Reads the static m_Inst, which becomes null once the loading UI is destroyed, so several
    /// tests use it to tell whether the UI is still alive.
    /// </summary>
    static LoadingUI Loading { get { return Peek.Field<LoadingUI>(typeof(LoadingUI), "m_Inst"); } }
    static LoadingAlertUI Alert { get { return Peek.Field<LoadingAlertUI>(Loading, "m_AlertUI"); } }
    static string Text(string field) { return Peek.Field<Text>(Alert, field).text; }

    /// <summary>
    /// Seeds the persistent folder as a previous run would leave it, which makes the loader see a
    /// cached state newer than its built-in one.
    /// </summary>
    static void WriteCache(string folder, string dll)
    {
        File.WriteAllText(Path.Combine(folder, "Version.txt"), "{\"MainVersion\": 1, \"AssetVersion\": 5}");
        ResVersionControler table = new ResVersionControler();
        // The utility entry gets version 3 and size 100, so the loader counts one cached entry.
        // When dll is null, the table lists a file that is not on disk.
        table.addNode(AssemblyManager.UtilityDllPath, 3, 100);
        table.saveToFile(Path.Combine(folder, "res.timesnap"));
        if (dll != null)
        {
            Directory.CreateDirectory(Path.Combine(folder, "dll"));
            File.Copy(dll, Path.Combine(folder, "dll", "utility.bytes"));
        }
    }

    [Fact]
    public void BootShowsTheLoaderAndHandsOverToTheUtilityPlugin()
    {
        string folder = Host.Start();
        GameLogic game = Boot();
        // m_Dark is the cover shown at boot, and it must be up before the first frame runs.
        GameObject dark = Peek.Field<GameObject>(game, "m_Dark");
        Assert.True(dark.activeInHierarchy);
        Assert.True(Loading != null);

        EnginePlayer.Run(1);
        // On a fresh folder the first frame writes Version.txt with AssetVersion 1, and it also
        // stores the folder in PlayerPrefs and applies the quality, frame rate, sleep and
        // background settings.
        Assert.Equal("{\"MainVersion\": 1, \"AssetVersion\": 1}\n", File.ReadAllText(Path.Combine(folder, "Version.txt")));
        Assert.Equal(folder, PlayerPrefs.GetString("_PersistentDataPath", ""));
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.True(Application.runInBackground);
        Assert.Contains("Log: LoadingPlugin: persistentDataPath " + folder, Host.Logs);
        Assert.Contains("Log: LoadingPlugin: cached entries 0", Host.Logs);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error"));

        // The cover is still present after frame 11 and destroyed by frame 13, which pins its
        // removal to those two frames.
        EnginePlayer.Run(10);
        Assert.True(dark != null);
        EnginePlayer.Run(2);
        Assert.True(dark == null);
        Assert.Equal("100%", Text("m_Pro"));
        Assert.Equal("Loading", Text("m_Tips"));
        // After 40 more frames the handover is complete and the loading UI has destroyed itself.
        EnginePlayer.Run(40);
        Assert.True(Loading == null);
    }

    [Fact]
    public void BootLoadsTheUtilityDllFromTheCacheWhenItIsNewer()
    {
        string folder = Host.Start();
        // The test assembly stands in as a cached utility DLL. It loads as an assembly but lacks
        // what the loader needs, so the error is logged and the cached Version.txt keeps
        // AssetVersion 5.
        WriteCache(folder, typeof(LoaderBootTests).Assembly.Location);
        Boot();
        EnginePlayer.Run(1);

        Assert.Contains(Host.Logs, l => l.StartsWith("Error: Load Utility Dll error"));
        Assert.Contains("AssetVersion\": 5", File.ReadAllText(Path.Combine(folder, "Version.txt")));

        // Host.Start clears the kept assemblies and the logs, so this second boot starts over in a
        // fresh folder.
        folder = Host.Start();
        WriteCache(folder, null);
        Boot();
        EnginePlayer.Run(1);

        // With the table entry present but no file on disk, loading fails on the cached path,
        // while the table and the cached version are still read and logged.
        Assert.Contains(Host.Logs, l => l.StartsWith("Error: Load dll error!!! " + Path.Combine(folder, "dll/utility.bytes")));
        Assert.Contains("Log: LoadingPlugin: cached entries 1", Host.Logs);
        Assert.Contains("Log: LoadingPlugin: cachedVersion {\"MainVersion\":1,\"AssetVersion\":5}", Host.Logs);
    }

    [Fact]
    public void LogLinesGoToDailyFilesByType()
    {
        string folder = Host.Start();
        Boot();
        EnginePlayer.Run(1);
        string day = DateTime.Now.DayOfWeek + ".txt";
        string log = Path.Combine(folder, "debug", "log", day);
        // Backdating today's log file makes it look left over from an earlier week, so the next
        // write replaces it instead of appending. That is why the boot lines are gone from the
        // expected content below.
        File.SetLastWriteTime(log, DateTime.Now.AddDays(-3));
        Debug.Log("fresh");
        Debug.LogWarning("careful");
        Debug.LogError("broken");
        Debug.Log("again");

        // Each line is written followed by a blank line. Warnings and errors go to their own
        // folders and never reach the log file.
        Assert.Equal("fresh\r\n\r\nagain\r\n\r\n", File.ReadAllText(log));
        Assert.Equal("careful\r\n\r\n", File.ReadAllText(Path.Combine(folder, "debug", "warning", day)));
        Assert.Equal("broken\r\n\r\n", File.ReadAllText(Path.Combine(folder, "debug", "error", day)));
    }

    /// <summary>
    /// The cases fit the screen into 750 by 1334 without ever enlarging it. For 1080x2340 the
    /// factor is 1334/2340, giving 615.7, stored as 616. For 1000x1500 the factor is 750/1000,
    /// giving a height of 1125, stored as 1126. A 720x1280 screen is left unchanged.
    /// </summary>
    [Theory]
    [InlineData(1080, 2340, 616, 1334)]
    [InlineData(1000, 1500, 750, 1126)]
    [InlineData(720, 1280, 720, 1280)]
    public void ScreenIsScaledToFitWithEvenSidesAndPortraitOnly(int width, int height, int fitWidth, int fitHeight)
    {
        Host.Start(width, height);
        Boot();

        Assert.Equal(fitWidth, Screen.width);
        Assert.Equal(fitHeight, Screen.height);
        Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
        Assert.False(Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight);
        Assert.True(Screen.autorotateToPortrait && Screen.autorotateToPortraitUpsideDown);
    }

    [Fact]
    public void ProgressMovesThroughCheckDownloadAndLoading()
    {
        Host.Start();
        LoadingUI.Show();
        LoadingUI.LoadUI(Application.persistentDataPath);
        List<string> shown = new List<string>();
        Action play = () =>
        {
            EnginePlayer.Run(1);
            foreach (string text in new[] { Text("m_Pro"), Text("m_Tips") })
            {
                // Because && binds before ||, a text is kept only if it is the first one or has
                // not been seen before. This records the order of distinct displays rather than
                // every frame.
                if (shown.Count == 0 || shown[shown.Count - 1] != text && !shown.Contains(text))
                {
                    shown.Add(text);
                }
            }
        };
        // Over six frames the bar climbs in steps from 5% to 20% for the checker phase instead of
        // jumping straight to the target.
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Checker, 0.2f);
        for (int i = 0; i < 6; i++) play();
        // Both download updates are queued before any frame runs, yet each one still shows its own
        // percentage and its file count in turn.
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.DownLoad, 0.5f, 0, 0, 1, 4);
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.DownLoad, 0.8f, 0, 0, 3, 4);
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Loading, 1f);
        for (int i = 0; i < 8; i++) play();

        // The final Loading step passes through 90% before showing 100%.
        Assert.Equal(new[] { "5%", "Checking resources", "10%", "15%", "20%", "30%", "50%", "Downloading (1/4)", "80%", "Downloading (3/4)", "90%", "Loading", "100%" }, shown);

        // The tip shown is one of the three loaded texts.
        float next = Peek.Field<float>(Alert, "m_NextNoticeUpdateTime");
        Assert.Contains(Text("m_Notice"), new[] { "Tip: a full bag slows you down.", "Tip: rest at an inn to recover.", "Tip: friends can help in battle." });
        EnginePlayer.Run(180);
        // After 180 frames the next tip time has moved on by exactly 3.
        Assert.Equal(next + 3, Peek.Field<float>(Alert, "m_NextNoticeUpdateTime"), 0.05);
    }

    [Fact]
    public void HideWaitsForTheQueuesThenFadesOutAndShowBuildsAgain()
    {
        Host.Start();
        LoadingUI.Show();
        LoadingUI.LoadUI(Application.persistentDataPath);
        LoadingUI first = Loading;
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Checker, 0.5f);
        EnginePlayer.Run(1);
        // Hide does not fade while queued progress is still short of Loading at 1, so after 20
        // frames the same instance is fully opaque.
        LoadingUI.Hide();
        EnginePlayer.Run(20);
        Assert.True(first != null);
        Assert.Equal(1f, Peek.Field<CanvasGroup>(first, "m_CanvasGroup").alpha);

        // Once the loading target is reached, the pending hide begins to fade the canvas group.
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Loading, 1f);
        EnginePlayer.Run(15);
        Assert.True(Peek.Field<CanvasGroup>(first, "m_CanvasGroup").alpha < 1f);
        // Show during the fade restores full opacity on the same instance instead of building a
        // new one.
        LoadingUI.Show();
        EnginePlayer.Run(40);
        Assert.True(first != null);
        Assert.Equal(1f, Peek.Field<CanvasGroup>(first, "m_CanvasGroup").alpha);

        // With a delay of 0, Hide destroys the UI at once without waiting for a frame.
        LoadingUI.Hide(0);
        Assert.True(first == null);
        LoadingUI.Show();
        // After that destruction, Show instantiates a fresh loading UI.
        Assert.True(Loading != null && Loading != first);
    }

    static void Click(string button, LoadingAlertUI alert = null)
    {
        // Sends a pointer click straight to the button's GameObject, which reaches its onClick
        // handler without needing an input module.
        ExecuteEvents.Execute(Peek.Field<Button>(alert ?? Alert, button).gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
    }

    [Fact]
    public void AlertsShowTheirTextsAndReportThePress()
    {
        Host.Start();
        LoadingUI.Show();
        LoadingUI.LoadUI(Application.persistentDataPath);
        GameObject root = Peek.Field<GameObject>(Alert, "m_AlertRoot");

        // Each Error call opens the shared alert root with its own texts and returns a handle that
        // records which button was pressed.
        LoadingAlertUI.AlertWaiting update = LoadingUI.ErrorUpdateApp();
        Assert.True(root.activeSelf);
        Assert.Equal(new[] { "A new version is out. Please update the app.", "Update", "Quit" }, new[] { Text("m_AlertContent"), Text("m_SureText"), Text("m_CancelText") });
        Click("m_SureBtn");
        Assert.False(root.activeSelf);
        Assert.Equal(LoadingAlertUI.AlertWaiting.PressType.Sure, update.pressType);

        LoadingAlertUI.AlertWaiting version = LoadingUI.ErrorDownVersion();
        Assert.Equal("Could not get the version. Check the network.", Text("m_AlertContent"));
        Click("m_CancelBtn");
        Assert.True(version.IsDone);
        Assert.Equal(LoadingAlertUI.AlertWaiting.PressType.Cancel, version.pressType);

        // Opening a new alert while one is pending completes the older handle with PressType.None.
        LoadingAlertUI.AlertWaiting fileList = LoadingUI.ErrorDownFileList();
        Assert.False(fileList.IsDone);
        LoadingAlertUI.AlertWaiting asset = LoadingUI.ErrorDownAsset();
        Assert.True(fileList.IsDone);
        Assert.Equal(LoadingAlertUI.AlertWaiting.PressType.None, fileList.pressType);
        Assert.Equal("Could not download the resources. Check the network.", Text("m_AlertContent"));
        LoadingAlertUI.AlertWaiting servers = LoadingUI.ErrorServerList();
        Assert.Equal("Could not get the server list. Check the network.", Text("m_AlertContent"));
        // HideCheckBox closes the dialog and completes the pending handle as unpressed.
        LoadingUI.HideCheckBox();
        Assert.False(root.activeSelf);
        Assert.Equal(LoadingAlertUI.AlertWaiting.PressType.None, servers.pressType);
        Assert.True(servers.IsDone);

        // An unknown text key is shown as it stands and logged as an error. Passing only a confirm
        // key hides the cancel button.
        LoadingAlertUI.AlertWaiting missing = Alert.ShowAlert("no_such_text", "error_app_sure");
        Assert.Equal("no_such_text", Text("m_AlertContent"));
        Assert.False(Peek.Field<Button>(Alert, "m_CancelBtn").gameObject.activeSelf);
        Assert.Contains("Error: GetText error!! no_such_text", Host.Logs);

        LoadingAlertUI copy = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Loading/LoadingPrefab")).GetComponent<LoadingAlertUI>();
        // The copy takes over the open dialog, and pressing Sure on the copy completes the handle
        // created on the original.
        Alert.CopyToNewAlertUI(copy);
        EnginePlayer.Run(1);
        Assert.True(Peek.Field<GameObject>(copy, "m_AlertRoot").activeSelf);
        Assert.Equal("no_such_text", Peek.Field<Text>(copy, "m_AlertContent").text);
        Click("m_SureBtn", copy);
        Assert.Equal(LoadingAlertUI.AlertWaiting.PressType.Sure, missing.pressType);
    }

    /// <summary>
    /// Default widens the canvas to keep a width of 750 in portrait or a height of 1334 in
    /// landscape. For example, 750/1080·2340 gives 1625 and 1334/750·1334 gives 2372.7, with the
    /// orthographic size at half the height. Stretch keeps 750 by 1334 and scales the object
    /// instead, so 1625/1334 gives 1.2181 and 2372.7/750 gives 3.1637.
    /// </summary>
    [Theory]
    [InlineData(LoadingUI.AdaptionType.Default, 1080, 2340, 750, 1625, 812.5, 1, 1)]
    [InlineData(LoadingUI.AdaptionType.Default, 1334, 750, 2372.7, 1334, 667, 1, 1)]
    [InlineData(LoadingUI.AdaptionType.Stretch, 1080, 2340, 750, 1334, 812.5, 1, 1.2181)]
    [InlineData(LoadingUI.AdaptionType.Stretch, 1334, 750, 750, 1334, 667, 3.1637, 1)]
    public void CanvasFitsTheScreen(LoadingUI.AdaptionType adaption, int width, int height, double canvasWidth, double canvasHeight, double ortho, double scaleX, double scaleY)
    {
        Host.Start(width, height);
        LoadingUI prefab = Resources.Load<GameObject>("Loading/Loading").GetComponent<LoadingUI>();
        // The adaption mode is set on the loaded prefab, so it is reset in finally to stop it
        // leaking into later cases.
        System.Reflection.FieldInfo field = typeof(LoadingUI).GetField("m_Adaption", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        field.SetValue(prefab, adaption);
        try
        {
            LoadingUI.Show();
        }
        finally
        {
            field.SetValue(prefab, LoadingUI.AdaptionType.Default);
        }
        // The canvas size is read from its RectTransform after Show has applied the adaption.
        Vector2 size = Peek.Field<Canvas>(Loading, "m_Canvas").GetComponent<RectTransform>().sizeDelta;

        Assert.Equal(canvasWidth, size.x, 0.1);
        Assert.Equal(canvasHeight, size.y, 0.1);
        Assert.Equal(ortho, Peek.Field<Camera>(Loading, "m_Camera").orthographicSize, 0.1);
        Assert.Equal(scaleX, Loading.transform.localScale.x, 3);
        Assert.Equal(scaleY, Loading.transform.localScale.y, 3);
    }
}
