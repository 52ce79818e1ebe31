/*
 * Hands each key given to OnAnimationCall to the one callback last set by Regist; with none
 * registered, the key is dropped.
 */
using UnityEngine;
using System;

public class AnimationCall : MonoBehaviour
{
    Action<string> m_OnAnimationCall;
    public void Regist(Action<string> call)
    {
        m_OnAnimationCall = call;
    }
    public void UnRegist()
    {
        m_OnAnimationCall = null;
    }
    public void OnAnimationCall(string key)
    {
        if(m_OnAnimationCall != null)
            m_OnAnimationCall(key);
    }
}
