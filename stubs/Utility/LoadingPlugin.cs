// Stand-in for the game's Utility dll (not the game's code): the plug-in that the loader hands
// over to. It logs what it was handed, reports the check stage done and loading at 1, and hides
// the loading screen.
using System.Collections.Generic;
using LitJson;
using Plugin;
using UnityEngine;

namespace Utility
{
    public class LoadingPlugin : IGamePlugin
    {
        public void Start(GameObject gameObject, ref JsonData jsonParam, ResVersionControlCollection cachedCollection, Dictionary<string, string> fileList)
        {
            Debug.Log("LoadingPlugin: persistentDataPath " + jsonParam["persistentDataPath"]);
            Debug.Log("LoadingPlugin: resVersion " + jsonParam["resVersion"].ToJson());
            Debug.Log("LoadingPlugin: cachedVersion " + jsonParam["cachedVersion"].ToJson());
            Debug.Log("LoadingPlugin: cached entries " + cachedCollection.resFileTimesnapMap.Count);
            LoadingUI.RefreshProgress(LoadingUI.ProgressType.Checker, 1);
            LoadingUI.RefreshProgress(LoadingUI.ProgressType.Loading, 1);
            LoadingUI.Hide();
        }
    }
}
