using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Plugin
{
    /// <summary>
    /// Called once the loader finishes handing control over to the game, with the manifest entries
    /// as key/value pairs and the resource cache.
    /// </summary>
    public interface IGamePlugin
    {
        /// <summary>
        /// 进入游戏
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="jsonParam">动态参数</param>
        ///<param name="cachedCollection">资源缓存</param> 
        /// <param name="fileList">manifast.json 的全部健值对</param>
        void Start(GameObject gameObject, ref JsonData jsonParam, ResVersionControlCollection cachedCollection,Dictionary<string, string> fileList);
    }
}
