// Stand-in for DOTween (ShortcutExtensions, DOTweenModuleUI, DOTweenModuleSprite), written from the game's calls.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = Vec3(target, () => target.position, v => target.position = v, endValue, duration);
            t.snapping = snapping;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position, v => target.position = v, 0, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position, v => target.position = v, 1, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = Vec3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
            t.snapping = snapping;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Shakes the local position around where it starts (fading out) and ends back there.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var t = Vec3(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration);
            t.easeType = Ease.Linear;
            t.snapping = snapping;
            // This stub's shake has no randomness. The randomness argument is ignored, and the
            // offset follows fixed sine waves on x and y with z left alone. DOTween instead shakes
            // toward random directions. The number of full turns is vibrato times duration. For
            // example, vibrato 10 and duration 0.5 give 5 turns.
            float turns = Math.Max(1, vibrato) * Math.Max(duration, 0.01f);
            t.shape = (from, to, time) =>
            {
                if (time >= 1f) return from;
                float amount = strength * (fadeOut ? 1f - time : 1f);
                double angle = 2 * Math.PI * turns * time;
                return new Vector3(from.x + amount * (float)Math.Sin(angle), from.y + amount * (float)Math.Sin(angle * 0.77), from.z);
            };
            return t;
        }

        /// <summary>Moves to `endValue` in `numJumps` hops of height `jumpPower` (world position).</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            var hop = Vec3(target, () => target.position, v => target.position = v, endValue, duration);
            hop.easeType = Ease.Linear;
            hop.snapping = snapping;
            hop.shape = (from, to, time) => new Vector3(
                from.x + (to.x - from.x) * time,
                from.y + (to.y - from.y) * time + jumpPower * Math.Abs((float)Math.Sin(Math.PI * jumps * time)),
                from.z + (to.z - from.z) * time);
            Sequence s = DOTween.Sequence().SetTarget(target);
            s.DoAppend(hop);
            return s;
        }

        /// <summary>Kills the tweens on this component or its transform; `complete`: completes them first.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            if (target == null) return 0;
            Transform tr = target.transform;
            // This also kills tweens whose target is the component's transform. DOTween's DOKill
            // matches only tweens whose target is the very object it was called on, so here
            // image.DOKill() also stops moves started on image.transform.
            return TweenRunner.KillWhere(t => ReferenceEquals(t.target, target) || ReferenceEquals(t.target, tr), complete);
        }

        /// <summary>Completes the tweens on this component or its transform.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            if (target == null) return 0;
            Transform tr = target.transform;
            // withCallbacks is ignored here. In DOTween it decides whether the internal callbacks
            // of completed Sequences fire.
            return TweenRunner.CompleteWhere(t => ReferenceEquals(t.target, target) || ReferenceEquals(t.target, tr));
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vec3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenRunner.Make<Vector3, VectorOptions>(target, getter, setter, endValue, duration);
        }

        // A move along one axis: the other axes are left as they are each frame.
        static TweenerCore<Vector3, Vector3, VectorOptions> Axis(object target, Func<Vector3> get, Action<Vector3> set, int axis, float endValue, float duration, bool snapping)
        {
            var t = Vec3(target, () => get(), v =>
            {
                Vector3 p = get();
                if (axis == 0) p.x = v.x;
                else if (axis == 1) p.y = v.y;
                else p.z = v.z;
                set(p);
            }, new Vector3(axis == 0 ? endValue : 0f, axis == 1 ? endValue : 0f, axis == 2 ? endValue : 0f), duration);
            t.snapping = snapping;
            return t;
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var t = TweenRunner.Make<Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
            t.snapping = snapping;
            return t;
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            var t = TweenRunner.Make<Vector2, VectorOptions>(target, () => target.anchoredPosition, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = v.x;
                target.anchoredPosition = p;
            }, new Vector2(endValue, 0f), duration);
            t.snapping = snapping;
            return t;
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return TweenRunner.Make<Color, ColorOptions>(target, () => target.color, v => target.color = v, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return TweenRunner.Make<Color, ColorOptions>(target, () => target.color, v =>
            {
                Color c = target.color;
                c.a = v.a;
                target.color = c;
            }, new Color(0f, 0f, 0f, endValue), duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue > 1f) endValue = 1f;
            else if (endValue < 0f) endValue = 0f;
            return TweenRunner.Make<float, FloatOptions>(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            var t = TweenRunner.Make<float, FloatOptions>(target, () => target.value, v => target.value = v, endValue, duration);
            t.snapping = snapping;
            return t;
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return TweenRunner.Make<Color, ColorOptions>(target, () => target.color, v => target.color = v, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return TweenRunner.Make<Color, ColorOptions>(target, () => target.color, v =>
            {
                Color c = target.color;
                c.a = v.a;
                target.color = c;
            }, new Color(0f, 0f, 0f, endValue), duration);
        }
    }
}
