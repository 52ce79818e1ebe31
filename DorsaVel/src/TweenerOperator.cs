using System;
using DG.Tweening;
using LitJson;
using Plugin;
using UnityEngine;

namespace DorsaVel
{
    /// <summary>
    /// Plays a named tween: an array of steps {"type", "to": [x, y(, z)], "time", "delay"}, run
    /// one after another in one sequence targeted at the transform, so DOKill on it stops them.
    /// finishCall, when given, runs once the sequence completes.
    /// </summary>
    public static class TweenerOperator
    {
        public static void Start(RectTransform target, JsonData tween, Action finishCall)
        {
            Sequence sequence = DOTween.Sequence();
            for (int i = 0; i < tween.Count; i++)
            {
                JsonData step = tween[i];
                JsonData to = step["to"];
                Vector3 value = new Vector3(to[0].ToFloat(), to[1].ToFloat(), to.Count > 2 ? to[2].ToFloat() : 0f);
                float time = step["time"].ToFloat();
                Tweener tweener;
                switch (step["type"].ToString())
                {
                    case "DOAnchorPos":
                        tweener = target.DOAnchorPos(value, time);
                        break;
                    case "DOScale":
                        tweener = target.DOScale(value, time);
                        break;
                    case "DOLocalRotate":
                        tweener = target.DOLocalRotate(value, time);
                        break;
                    case "DOSizeDelta":
                        tweener = target.DOSizeDelta(value, time);
                        break;
                    default:
                        Debug.LogError("TweenerOperator: unknown type " + step["type"]);
                        continue;
                }
                if (step.Contains("delay"))
                {
                    sequence.AppendInterval(step["delay"].ToFloat());
                }
                sequence.Append(tweener);
            }
            sequence.SetTarget(target);
            if (finishCall != null)
            {
                sequence.OnComplete(() => finishCall());
            }
        }
    }
}
