/*
 * Loads assemblies and caches them by key, so a later call with the same key gets the cached
 * assembly back whatever type or paths it passes. The type picks the source: the runtime loader by
 * name, the bytes of a TextAsset under Resources, or a .bytes file under the persistent data path.
 * When that file is absent, the Cached case logs an error and falls back to the Resources
 * TextAsset.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.IO;

namespace Plugin
{
    public static class AssemblyManager
    {
        public enum AssemblyType
        {
            Dll,        // 从Assembly的dll文件中加载程序集
            Resources,  // 从Resources中的TextAsset加载程序集
            Cached      // 从缓存中加载程序集
        }

        private static Dictionary<string, Assembly> m_Assembly = new Dictionary<string, Assembly>(3);
        public static readonly string UtilityDllPath = "Dll/Utility";
        public static readonly string ScriptsDllPath = "Dll/Scripts";
        public static Assembly Get(string persistentDataPath, string key, string resourcesPath, AssemblyType type)
        {
            Assembly assembly = null;
            // A hit returns early, so type, persistentDataPath and resourcesPath are ignored for a
            // key that is already loaded.
            if (m_Assembly.TryGetValue(key,out assembly) && null != assembly)
            {
                return assembly;
            }

            switch (type)
            {
                case AssemblyType.Dll:
                    {
                        assembly = Assembly.Load(key);
                    }
                    break;
                case AssemblyType.Resources:
                    {
                        assembly = Assembly.Load((Resources.Load(resourcesPath) as TextAsset).bytes);
                    }
                    break;
                case AssemblyType.Cached:
                    {
                        // The file name is the lower-cased resources path plus .bytes, e.g.
                        // "Dll/Scripts" becomes "dll/scripts.bytes" under persistentDataPath.
                        string path = Path.Combine(persistentDataPath, resourcesPath.ToLower() + ".bytes");
                        if (File.Exists(path))
                        {
                            assembly = Assembly.Load(File.ReadAllBytes(path));
                        }
                        else
                        {
                            Debug.LogError("Load dll error!!! " + path);
                            assembly = Assembly.Load((Resources.Load(resourcesPath) as TextAsset).bytes);
                        }
                    }
                    break;
            }

            // Only a non-null result is stored, so a call that yields null leaves the cache
            // unchanged and a later call with that key loads again.
            if (null != assembly)
            {
                m_Assembly[key] = assembly;
            }
            
            return assembly;
        }
    }
}
