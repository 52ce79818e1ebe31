/*
 * Parents pooled copies of a character and of particle effects to this rect and gives their
 * renderers the sorting of the nearest DorsaVelCanvas. LoadActor and LoadEffect take copies from
 * ActorPool.Pop, attach them to CachedTran and remember the Animator and ParticleSystem, which
 * Play, RegistAnimCall and the sorting setters then act on. Those methods do nothing until the
 * matching Load call has succeeded. LoadEffect can also stretch particle timing so the effect
 * lasts a requested number of seconds.
 */
using UnityEngine;
using System;

namespace DorsaVel
{
    /// <summary>
    /// Hosts a pooled animated character and particle effect inside a UI rect, matching their
    /// sorting to the enclosing DorsaVelCanvas.
    /// </summary>
    public class DorsaVelActor : DorsaVelRect
    {
        [NonSerialized] Animator m_Actor;
        [NonSerialized] string m_CurState;
        [NonSerialized] AnimationCall m_AnimationCall;
        [NonSerialized] ParticleSystem m_Effect;

        /// <summary>
        /// The setter goes through Play, so assigning a state before an actor is loaded leaves
        /// CurState unchanged.
        /// </summary>
        public string CurState
        {
            get { return m_CurState; }
            set { Play(value); }
        }
        /// <summary>
        /// addSize is ignored; the rect gets zero size delta and a uniform scale of 100.
        /// </summary>
        public override void SetFullSize(int addSize = 0)
        {
            CachedTran.sizeDelta = Vector2.zero;
            CachedTran.localScale = Vector3.one * 100;
        }
        public override void SetNativeSize()
        {
            SetFullSize(0);
        }

        internal override void OnToMoudleEditor()
        {
            if (m_Actor != null)GameObject.DestroyImmediate(m_Actor.gameObject);
        }
        internal override void OnToMoudleResources()
        {
            base.OnToMoudleResources();
            if (m_Actor != null)GameObject.DestroyImmediate(m_Actor.gameObject);
        }

        public void LoadActor(string actorName)
        {
            // Pop names each copy after the requested asset, so a matching name means this actor
            // is already loaded and the call returns early; a different name destroys the old copy
            // first.
            if (m_Actor != null)
            {
                if (m_Actor.gameObject.name != actorName)
                    GameObject.DestroyImmediate(m_Actor.gameObject);
                else return;
            }

            var objActor = ActorPool.Pop(actorName);
            if (objActor != null)
            {
                DorsaVelManager.ChangeParent(objActor.transform, CachedTran);
                objActor.transform.localPosition = Vector3.zero;
                // Multiplies the copy's own scale, so any non-uniform scale from the asset is
                // kept.
                objActor.transform.localScale *= 100;
                m_Actor = objActor.GetComponent<Animator>();

                var sRender = objActor.GetComponent<SpriteRenderer>();
                // Only a SpriteRenderer on the copy's root object gets the canvas sorting;
                // renderers on children keep theirs.
                if (sRender != null)
                {
                    var canvas = CachedObj.GetComponentInParent<DorsaVelCanvas>();
                    if (canvas != null)
                    {
                        sRender.sortingLayerName = canvas.SortingLayerName;
                        sRender.sortingOrder = canvas.SortingOrder;
                    }
                }
            }
        }
        public Animator Animator{get{return m_Actor;}}

        public void SetSortingLayer(string sortingLayerName, int sortingOrder)
        {
            // Like LoadActor, this changes only the SpriteRenderer on the actor's root object.
            if (m_Actor != null)
            {
                var sRender = m_Actor.gameObject.GetComponent<SpriteRenderer>();
                if (sRender != null)
                {
                    sRender.sortingLayerName = sortingLayerName;
                    sRender.sortingOrder = sortingOrder;
                }
            }
        }

        public void Play(string stateName)
        {
            if (m_Actor != null)
            {
                m_Actor.Play(stateName);
                m_CurState = stateName;
            }
        }

        public void RegistAnimCall(Action<string> callBack)
        {
            if (m_Actor != null)
            {
                // The lookup repeats on each call until an AnimationCall is found; after that the
                // stored component is reused.
                if (m_AnimationCall == null)m_AnimationCall = m_Actor.gameObject.GetComponent<AnimationCall>();
                if (m_AnimationCall != null)m_AnimationCall.Regist(callBack);
                else Debug.LogError("RegistAnimCall error!! no AnimationCall Component");
            }
        }

        public ParticleSystem Effect { get { return m_Effect; } }
        public void LoadEffect(string effectName, float playTime = 0f)
        {
            // A previously loaded effect is not removed here; m_Effect simply points to the newest
            // copy.
            var objEffect = ActorPool.Pop(effectName);
            if (objEffect != null)
            {
                DorsaVelManager.ChangeParent(objEffect.transform, CachedTran);
                objEffect.transform.localPosition = Vector3.zero;
                objEffect.SetActive(true);
                m_Effect = objEffect.GetComponent<ParticleSystem>();

                // Passing true includes inactive children, so every renderer in the effect takes
                // the canvas sorting.
                var renderers = m_Effect.GetComponentsInChildren<Renderer>(true);
                if(renderers != null && renderers.Length > 0)
                {
                    var canvas = DorsaVelManager.GetComponentInParent<DorsaVelCanvas>(CachedObj.transform);
                    if (canvas != null)
                    {
                        foreach(var item in renderers)
                        {
                            item.sortingLayerName = canvas.SortingLayerName;
                            item.sortingOrder = canvas.SortingOrder;
                        }
                    }
                }
                // A playTime of 0 or less keeps the effect's authored timing.
                if(playTime > 0)
                {
                    var particles = m_Effect.GetComponentsInChildren<ParticleSystem>(true);
                    if (particles != null && particles.Length > 0)
                    {
                        // Example: a longest delay plus lifetime of 1.5 s and playTime 3 give
                        // scale 2, doubling each system's duration, start delay and start
                        // lifetime.
                        float scale = GetTimeScale(particles, playTime);
                        if (scale > 0)
                        {
                            foreach (var item in particles)
                            {
                                // Unity only allows duration to change on a stopped system, hence
                                // Stop before the edits and Play after.
                                item.Stop();
                                var main = item.main;
                                main.duration *= scale;
                                main.startDelayMultiplier *= scale;
                                main.startLifetimeMultiplier *= scale;
                                item.Play();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns playTime divided by the largest startDelayMultiplier plus
        /// startLifetimeMultiplier among the systems, or 0 when that sum is not positive, which the
        /// caller treats as no scaling.
        /// </summary>
        private float GetTimeScale(ParticleSystem[] particles, float playTime)
        {
            if(particles.Length > 0)
            {
                float time = 0;
                foreach(var item in particles)
                {
                    float t = item.main.startDelayMultiplier + item.main.startLifetimeMultiplier;
                    if(t > time)time = t;
                }
                if(time > 0)
                {
                    return playTime / time;
                }
            }
            return 0;
        }

        /// <summary>
        /// Unlike LoadEffect, only the Renderer on the effect's root object is changed.
        /// </summary>
        public void SetEffectSortingLayer(string sortingLayerName, int sortingOrder)
        {
            if (m_Effect != null)
            {
                var e = m_Effect.gameObject.GetComponent<Renderer>();
                if (e != null)
                {
                    e.sortingLayerName = sortingLayerName;
                    e.sortingOrder = sortingOrder;
                }
            }
        }
        
    }
}
