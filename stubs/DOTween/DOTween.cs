// Stand-in for DOTween (not its code), written from this project's callers: tweens that move
// their value over the player's frames, advanced by a hidden behaviour in the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only five eases, the default OutQuad among them; DOTween has many more, such
    /// as the sine, cubic, elastic and bounce families.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd,
    }

    public enum ScrambleMode
    {
        None,
        All,
        Uppercase,
        Lowercase,
        Numerals,
        Custom,
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal float elapsed;
        internal float delayLeft;
        internal bool playing = true;
        internal bool backwards;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        /// <summary>Puts the value where it stands at this time (0..duration).</summary>
        internal abstract void Goto(float time);

        internal float Eased(float time)
        {
            float t = duration <= 0 ? 1 : Mathf.Clamp01(time / duration);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        /// <summary>Advances by dt; true once it has completed.</summary>
        internal bool Step(float dt)
        {
            if (!playing)
            {
                return false;
            }
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0)
                {
                    return false;
                }
                dt = -delayLeft;
            }
            elapsed = Mathf.Clamp(elapsed + (backwards ? -dt : dt), 0, duration);
            Goto(elapsed);
            if (!backwards && elapsed >= duration)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return true;
            }
            return false;
        }
    }

    public class Tweener : Tween
    {
        readonly Action m_Capture;
        readonly Action<float> m_Apply;
        bool m_Captured;

        internal Tweener(Action capture, Action<float> apply, float duration)
        {
            m_Capture = capture;
            m_Apply = apply;
            this.duration = duration;
        }

        internal override void Goto(float time)
        {
            if (!m_Captured)
            {
                m_Captured = true;
                m_Capture();
            }
            m_Apply(Eased(time));
        }
    }

    /// <summary>Tweens placed one after another (or at a set time) on one timeline.</summary>
    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> m_Items = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            m_Items.Add(new KeyValuePair<float, Tween>(atPosition + t.delay, t));
            duration = Math.Max(duration, atPosition + t.delay + t.duration);
            return this;
        }

        internal override void Goto(float time)
        {
            foreach (KeyValuePair<float, Tween> item in m_Items)
            {
                // Items that start after the given time are not touched, so rewinding or going
                // back in this stub leaves later steps where they were, while DOTween returns them
                // to their start values.
                if (time >= item.Key)
                {
                    item.Value.Goto(Math.Min(time - item.Key, item.Value.duration));
                }
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static Runner s_Runner;

        /// <summary>The hidden behaviour that advances the tweens each frame.</summary>
        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween t in s_Tweens.ToArray())
                {
                    if (s_Tweens.Contains(t) && t.Step(Time.deltaTime))
                    {
                        s_Tweens.Remove(t);
                    }
                }
            }

            void OnDestroy()
            {
                s_Tweens.Clear();
            }
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (s_Runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<Runner>();
            }
            s_Tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            s_Tweens.Remove(t);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        static int Each(object target, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                // Only the target is compared: this stub has no ids, while DOTween's static calls
                // also match a tween's id.
                if (Equals(t.target, target))
                {
                    action(t);
                    count++;
                }
            }
            return count;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return Each(targetOrId, t =>
            {
                s_Tweens.Remove(t);
                if (complete)
                {
                    t.Goto(t.duration);
                    if (t.onComplete != null)
                    {
                        t.onComplete();
                    }
                }
            });
        }

        public static int Pause(object targetOrId) { return Each(targetOrId, t => t.playing = false); }
        public static int Play(object targetOrId) { return Each(targetOrId, t => t.playing = true); }
        public static int TogglePause(object targetOrId) { return Each(targetOrId, t => t.playing = !t.playing); }
        public static int Flip(object targetOrId) { return Each(targetOrId, t => t.backwards = !t.backwards); }
        public static int PlayBackwards(object targetOrId) { return Each(targetOrId, t => { t.backwards = true; t.playing = true; }); }
        public static int PlayForward(object targetOrId) { return Each(targetOrId, t => { t.backwards = false; t.playing = true; }); }

        public static int Goto(object targetOrId, float to, bool andPlay = false)
        {
            return Each(targetOrId, t =>
            {
                t.delayLeft = 0;
                t.elapsed = Mathf.Clamp(to, 0, t.duration);
                t.Goto(t.elapsed);
                t.playing = andPlay;
            });
        }

        public static int Rewind(object targetOrId, bool includeDelay = true)
        {
            return Each(targetOrId, t =>
            {
                t.elapsed = 0;
                t.delayLeft = includeDelay ? t.delay : 0;
                t.Goto(0);
                t.playing = false;
            });
        }

        public static int Restart(object targetOrId, bool includeDelay = true)
        {
            int count = Rewind(targetOrId, includeDelay);
            Play(targetOrId);
            return count;
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = 0;
            return Add(new Tweener(() => start = getter(), e => setter(start + (endValue - start) * e), duration));
        }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return Add(new Tweener(() => start = getter(), e => setter(Vector3.LerpUnclamped(start, endValue, e)), duration));
        }

        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 start = Vector2.zero;
            return Add(new Tweener(() => start = getter(), e => setter(Vector2.LerpUnclamped(start, endValue, e)), duration));
        }

        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            Color start = Color.white;
            return Add(new Tweener(() => start = getter(), e => setter(Color.LerpUnclamped(start, endValue, e)), duration));
        }

        /// <summary>A tween whose value is start plus an offset that ends at zero.</summary>
        internal static Tweener Offset(Func<Vector2> getter, Action<Vector2> setter, Func<float, Vector2> offset, float duration)
        {
            Vector2 start = Vector2.zero;
            return Add(new Tweener(() => start = getter(), e => setter(start + offset(e)), duration));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            t.delayLeft = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
