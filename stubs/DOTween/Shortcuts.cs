// Stand-in for DOTween (not its code): the DO... shortcuts that this project calls. Each tween
// targets the component it was started on.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, v => target.alpha = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, v => target.color = v, endValue, duration).SetTarget(target);
        }

        /// <summary>
        /// Unlike DOTween, where several blendable colour tweens on one graphic add together, this
        /// stub just runs DOColor, so a second tween started later overwrites the colour each
        /// update instead of combining.
        /// </summary>
        public static Tweener DOBlendableColor(this Graphic target, Color endValue, float duration)
        {
            return DOColor(target, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, v => target.color = new Color(target.color.r, target.color.g, target.color.b, v), endValue, duration).SetTarget(target);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.To(() => target.fillAmount, v => target.fillAmount = v, endValue, duration).SetTarget(target);
        }

        public static Sequence DOGradientColor(this Image target, Gradient gradient, float duration)
        {
            Sequence s = DOTween.Sequence();
            s.Append(DOTween.To(() => 0f, v => target.color = gradient.Evaluate(v), 1f, duration).SetEase(Ease.Linear));
            return s.SetTarget(target);
        }

        /// <summary>
        /// richTextEnabled, scrambleMode and scrambleChars are ignored here. The text is always
        /// revealed as a growing prefix of endValue that starts empty. DOTween instead starts from
        /// the text already shown and can scramble the characters that are not yet revealed.
        /// </summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            return DOTween.To(() => 0f, v => target.text = endValue.Substring(0, Mathf.RoundToInt(v * endValue.Length)), 1f, duration).SetTarget(target);
        }

        /// <summary>
        /// RotateMode is ignored. The Euler angles are interpolated per component, so a tween from
        /// 350 to 10 degrees sweeps back through 180. DOTween's Fast mode takes the shortest way
        /// round.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.To(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration).SetTarget(target);
        }

        /// <summary>
        /// DOTween tweens the quaternion itself; this stub converts it to Euler angles and reuses
        /// DOLocalRotate.
        /// </summary>
        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return DOLocalRotate(target, endValue.eulerAngles, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration).SetTarget(target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration).SetTarget(target);
        }

        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.z, v => target.localScale = new Vector3(target.localScale.x, target.localScale.y, v), endValue, duration).SetTarget(target);
        }

        /// <summary>
        /// In this stub, snapping is ignored by every RectTransform shortcut here. In DOTween it
        /// rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchorMax, v => target.anchorMax = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchorMin, v => target.anchorMin = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration).SetTarget(target);
        }

        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector2 start = Vector2.zero;
            Sequence s = DOTween.Sequence();
            s.Append(DOTween.Offset(() => start = target.anchoredPosition, v => target.anchoredPosition = v,
                e => (endValue - start) * e + new Vector2(0, jumpPower * Math.Abs((float)Math.Sin(e * numJumps * Math.PI))), duration).SetEase(Ease.Linear));
            return s.SetTarget(target);
        }

        public static Tweener DOPivot(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => target.pivot, v => target.pivot = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOPivotX(this RectTransform target, float endValue, float duration)
        {
            return DOPivot(target, new Vector2(endValue, target.pivot.y), duration);
        }

        public static Tweener DOPivotY(this RectTransform target, float endValue, float duration)
        {
            return DOPivot(target, new Vector2(target.pivot.x, endValue), duration);
        }

        /// <summary>
        /// elasticity and snapping are not used here, and the motion is a decaying sine. DOTween's
        /// punch also uses elasticity.
        /// </summary>
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            return DOTween.Offset(() => target.anchoredPosition, v => target.anchoredPosition = v,
                e => punch * ((1 - e) * (float)Math.Sin(e * vibrato * Math.PI)), duration).SetEase(Ease.Linear).SetTarget(target);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return DOShakeAnchorPos(target, duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        /// <summary>
        /// randomness, vibrato and snapping are not used here. A new random offset is drawn on
        /// every update, whereas DOTween spreads vibrato shakes whose directions vary by up to
        /// randomness degrees.
        /// </summary>
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            System.Random random = new System.Random();
            return DOTween.Offset(() => target.anchoredPosition, v => target.anchoredPosition = v,
                e => Vector2.Scale(strength, new Vector2((float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1)) * (e >= 1 ? 0 : fadeOut ? 1 - e : 1), duration).SetEase(Ease.Linear).SetTarget(target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration).SetTarget(target);
        }
    }
}
