/*
 * Keeps one hidden template object per asset name and hands out fresh copies of it, loading the
 * asset from the "Actor/" path on the first request. Pop fills m_Cached through the LoadAsset
 * callback and parents each template under a shared inactive root, then instantiates a copy and
 * records when it was requested. CheckClear trims the cache back toward MAX_PREFAB_COUNT by
 * destroying the least recently requested templates not flagged isNoDelete, and Clean destroys
 * every template. Callers own the copies; only templates stay in the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorsaVel
{
    public static class ActorPool
    {
        /// <summary>
        /// CheckClear acts only once the dictionary holds more than this many entries.
        /// </summary>
        static readonly int MAX_PREFAB_COUNT = 10;
        static readonly Type m_CachedType = typeof(GameObject);
        class ItemCached
        {
            public string name;
            public GameObject obj;
            /// <summary>
            /// Time.time of the last Pop that returned a copy; it stays 0 for a template never
            /// handed out, which sorts it first for removal.
            /// </summary>
            public float lastGetTime;
            /// <summary>
            /// Overwritten by the state argument of every Pop for this name, so the latest caller
            /// decides whether CheckClear may remove the entry.
            /// </summary>
            public bool isNoDelete;
            /// <summary>
            /// Ascending by lastGetTime, so a sorted list starts with the longest-unused templates.
            /// </summary>
            static public int ComparerTo(ItemCached self,ItemCached other)
            {  
                return self.lastGetTime.CompareTo(other.lastGetTime);
            }
            public ItemCached(string _name, GameObject _obj)
            {
                name = _name;
                obj = _obj;
                isNoDelete = false;
                lastGetTime = 0;
            }
        }
        static Dictionary<string, ItemCached> m_Cached = new Dictionary<string, ItemCached>();
        static List<ItemCached> m_TmpList = new List<ItemCached>();
        static Transform m_CachedRoot;

        public static GameObject Pop(string name, bool state = false)
        {
            ItemCached prefab = null;
            // Unity's overloaded == reports a destroyed template as null, so a destroyed entry is
            // loaded again.
            if (!m_Cached.TryGetValue(name, out prefab) || prefab.obj == null)
            {
                // The callback assigns the captured prefab; a copy is made below only if the
                // callback has already run when LoadAsset returns, otherwise this call returns
                // null.
                DorsaVelManager.Operator.LoadAsset(name, "Actor/" + name, m_CachedType, (n, obj) =>
                {
                    if(obj != null)
                    {
                        prefab = new ItemCached(name, UnityEngine.Object.Instantiate(obj as GameObject));
                        // The root is created lazily and inactive so templates stay out of the
                        // active hierarchy; DontDestroyOnLoad is only valid in play mode.
                        if(m_CachedRoot == null)
                        {
                            GameObject go = new GameObject("_ActorPool");
                            go.SetActive(false);
                            if (Application.isPlaying)
                                GameObject.DontDestroyOnLoad(go);
                            m_CachedRoot = go.transform;
                        }
                        prefab.obj.transform.parent = m_CachedRoot;
                        prefab.obj.name = name;
                        // The name is stored on the item as well because CheckClear removes
                        // entries through item.name.
                        m_Cached[name] = prefab;
                    }
                });
            }

            if (prefab != null && prefab.obj != null)
            {
                prefab.isNoDelete = state;
                prefab.lastGetTime = Time.time;
                prefab.name = name;
                GameObject obj = UnityEngine.Object.Instantiate(prefab.obj);
                obj.name = name;
                return obj;
            }
            else return null;
        }

        public static void Clean()
        {
            if(m_Cached.Count > 0)
            {
                foreach(var item in m_Cached)
                {
                    if (item.Value != null && item.Value.obj != null)
                        GameObject.DestroyImmediate(item.Value.obj);
                }
                m_Cached.Clear();
            }
        }

        public static void CheckClear()
        {
            if (m_Cached.Count > MAX_PREFAB_COUNT)
            {
                // Entries over the cap; e.g. 13 entries give 3.
                int maxCount = m_Cached.Count - MAX_PREFAB_COUNT;
                
                foreach (var item in m_Cached)
                {
                    if(!item.Value.isNoDelete) m_TmpList.Add(item.Value);
                }

                int count = m_TmpList.Count;
                // If every entry is flagged isNoDelete nothing can be trimmed and an error is
                // logged instead.
                if(count > 0)
                {
                    // With no more removable entries than the excess, all of them go; e.g. excess
                    // 3 with 2 removable leaves 11 entries, still above the cap.
                    if (count <= maxCount)
                    {
                        foreach (var item in m_TmpList)
                        {
                            if (item.obj != null) GameObject.DestroyImmediate(item.obj);
                            m_Cached.Remove(item.name);
                        }
                    }
                    else
                    {
                        // Otherwise the oldest go first; e.g. excess 3 with 5 removable destroys
                        // the 3 with the smallest lastGetTime.
                        m_TmpList.Sort(ItemCached.ComparerTo);
                        foreach (var item in m_TmpList)
                        {
                            if(maxCount <= 0)
                            {
                                break;
                            }
                            if (item.obj != null) GameObject.DestroyImmediate(item.obj);
                            m_Cached.Remove(item.name);
                            maxCount--;
                        }
                    }
                    
                    // m_TmpList is static scratch space shared between calls, so it must be empty
                    // before the next check.
                    m_TmpList.Clear();
                }
                else Debug.LogError("Too more to no delete!!!");
            }
        }
    }

}
