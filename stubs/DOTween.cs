// Stand-in for DOTween (DG.Tweening), which no registry serves here: a small tween engine of its own,
// advanced by Host's frame loop. A tween reads its start value when it starts (after its delay),
// moves its value along its ease, ends each loop step exactly on that step's end value before
// OnStepComplete, runs a yoyo step back, and stops when killed (jumping to its end and completing
// when killed with complete). Punches and shakes come back to where they started.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Only these nine eases exist here; DOTween has many more, such as InQuad or the Elastic ones.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutSine, InOutSine, OutCubic, InOutCubic, OutExpo, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// Only two modes exist here; DOTween also has FastBeyond360 and WorldAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, LocalAxisAdd }

    public class Tween
    {
        internal object target;
        internal float duration, delay, position;
        internal int loops = 1, done;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool unscaled, started, killed;
        /// <summary>Reads the start value.</summary>
        internal Action begin;
        /// <summary>Sets the value at an eased progress, 0 at the start and 1 at the end.</summary>
        internal Action<float> apply;
        TweenCallback onStart, onStep, onComplete;

        public Tween SetDelay(float seconds) { delay = seconds; return this; }
        public Tween SetEase(Ease value) { ease = value; curve = null; return this; }
        public Tween SetEase(AnimationCurve value) { curve = value; return this; }
        /// <summary>-1 loops for ever.</summary>
        public Tween SetLoops(int count, LoopType type = LoopType.Restart) { loops = count; loopType = type; return this; }
        /// <summary>True runs on unscaled time.</summary>
        public Tween SetUpdate(bool independentUpdate) { unscaled = independentUpdate; return this; }
        public Tween OnStart(TweenCallback action) { onStart = action; return this; }
        public Tween OnStepComplete(TweenCallback action) { onStep = action; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        internal void Update(float dt)
        {
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            if (!started)
            {
                started = true;
                begin?.Invoke();
                if (onStart != null) Host.Guard(() => onStart());
                if (killed) return;
            }
            position += dt;
            while (!killed && position >= duration)
            {
                Show(1);
                done++;
                if (onStep != null) Host.Guard(() => onStep());
                if (killed) return;
                if (loops >= 0 && done >= loops || duration <= 0)
                {
                    Finish();
                    return;
                }
                position -= duration;
            }
            if (!killed) Show(position / duration);
        }

        void Show(float fraction)
        {
            float p = loopType == LoopType.Yoyo && done % 2 == 1 ? 1 - fraction : fraction;
            apply?.Invoke(curve != null ? curve.Evaluate(p) : Eased(ease, p));
        }

        void Finish()
        {
            killed = true;
            if (onComplete != null) Host.Guard(() => onComplete());
        }

        internal void Kill(bool complete)
        {
            if (complete && loops >= 0)
            {
                if (!started) { started = true; begin?.Invoke(); }
                done = loops - 1;
                Show(1);
                Finish();
            }
            killed = true;
        }

        static float Eased(Ease e, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * Mathf.Pow(t - 1, 3) + c1 * Mathf.Pow(t - 1, 2);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>Kills the tweens started on target; with complete they first jump to their end.</summary>
        public static int Kill(object target, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
                if (!t.killed && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    count++;
                }
            return count;
        }

        internal static Tween Add(object target, float duration, Action begin, Action<float> apply)
        {
            Tween t = new Tween { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        /// <summary>One frame: tweens made during it start on the next.</summary>
        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
                if (!t.killed) t.Update(t.unscaled ? unscaledDeltaTime : deltaTime);
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Clear() => tweens.Clear();

        /// <summary>A tween that reads its start value with get when it starts, then applies the
        /// start value and the eased progress each frame.</summary>
        internal static Tween From<T>(object target, float duration, Func<T> get, Action<T, float> apply)
        {
            T from = default;
            return Add(target, duration, () => from = get(), e => apply(from, e));
        }

        internal static Tween To(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            From(target, duration, get, (from, e) => set(from + (end - from) * e));
        internal static Tween To(object target, Func<float> get, Action<float> set, float end, float duration) =>
            From(target, duration, get, (from, e) => set(from + (end - from) * e));
        internal static Tween To(object target, Func<Color> get, Action<Color> set, Color end, float duration) =>
            From(target, duration, get, (from, e) => set(Color.Lerp(from, end, e)));

        internal static Tween Rotate(Transform t, bool local, Quaternion end, float duration) =>
            From(t, duration, () => local ? t.localRotation : t.rotation, (from, e) =>
            {
                if (local) t.localRotation = Quaternion.Slerp(from, end, e);
                else t.rotation = Quaternion.Slerp(from, end, e);
            });

        /// <summary>Swings vibrato half-waves that shrink to nothing; the backswing is scaled by
        /// elasticity.</summary>
        internal static Tween Punch(Transform t, Func<Vector3> get, Action<Vector3, Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return From(t, duration, get, (from, e) =>
            {
                float f = Mathf.Sin(e * vibrato * Mathf.PI) * (1 - e);
                set(from, punch * (f < 0 ? f * elasticity : f));
            }).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Shake offsets come from this generator seeded with 1, so they repeat from run to run and
        /// ignore UnityEngine.Random.InitState; DOTween's shakes draw on UnityEngine.Random.
        /// </summary>
        static readonly System.Random shakes = new System.Random(1);

        /// <summary>A new random offset vibrato times over the duration, fading to nothing.</summary>
        internal static Tween Shake(object target, Transform t, Vector3 strength, float duration, int vibrato)
        {
            Vector3[] offsets = new Vector3[vibrato + 1];
            for (int i = 0; i < offsets.Length; i++)
                offsets[i] = Vector3.Scale(strength, new Vector3((float)shakes.NextDouble() * 2 - 1, (float)shakes.NextDouble() * 2 - 1, (float)shakes.NextDouble() * 2 - 1));
            return From(target, duration, () => t.localPosition, (from, e) => t.localPosition = from + offsets[(int)(e * vibrato)] * (1 - e))
                .SetEase(Ease.Linear);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            DOTween.Add(null, delay, null, null).SetEase(Ease.Linear).SetUpdate(ignoreTimeScale).OnComplete(callback);

        /// <summary>Calls back each frame with the value between from and to.</summary>
        public static Tween Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            DOTween.Add(null, duration, null, e => Host.Guard(() => onVirtualUpdate(from + (to - from) * e)));
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform t, Vector3 end, float duration) => DOTween.To(t, () => t.localScale, v => t.localScale = v, end, duration);
        public static Tween DOScale(this Transform t, float end, float duration) => t.DOScale(Vector3.one * end, duration);
        public static Tween DOScaleX(this Transform t, float end, float duration) => DOTween.To(t, () => t.localScale.x, v => t.localScale.x = v, end, duration);
        public static Tween DOScaleY(this Transform t, float end, float duration) => DOTween.To(t, () => t.localScale.y, v => t.localScale.y = v, end, duration);
        public static Tween DOLocalMoveX(this Transform t, float end, float duration) => DOTween.To(t, () => t.localPosition.x, v => t.localPosition.x = v, end, duration);
        public static Tween DOLocalMoveY(this Transform t, float end, float duration) => DOTween.To(t, () => t.localPosition.y, v => t.localPosition.y = v, end, duration);
        public static Tween DOLocalMoveZ(this Transform t, float end, float duration) => DOTween.To(t, () => t.localPosition.z, v => t.localPosition.z = v, end, duration);

        /// <summary>
        /// The mode argument is ignored here: every call slerps to the end rotation, whereas
        /// DOTween honours the mode, adding the angles about local axes for LocalAxisAdd.
        /// </summary>
        public static Tween DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Rotate(t, true, Quaternion.Euler(end), duration);

        /// <summary>LocalAxisAdd turns by the angles about the object's own axes.</summary>
        public static Tween DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.Fast) return DOTween.Rotate(t, false, Quaternion.Euler(end), duration);
            return DOTween.From(t, duration, () => t.localRotation, (from, e) => t.localRotation = from * Quaternion.Euler(end * e));
        }

        /// <summary>Only unsnapped punches are asked for.</summary>
        public static Tween DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) =>
            DOTween.Punch(t, () => t.localPosition, (from, d) => t.localPosition = from + d, punch, duration, vibrato, elasticity);
        public static Tween DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            DOTween.Punch(t, () => t.localRotation.eulerAngles, (from, d) => t.localRotation = Quaternion.Euler(from + d), punch, duration, vibrato, elasticity);
        public static Tween DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            DOTween.Punch(t, () => t.localScale, (from, d) => t.localScale = from + d, punch, duration, vibrato, elasticity);

        public static Tween DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10) =>
            DOTween.Shake(t, t, strength, duration, vibrato);
        /// <summary>Shakes fade out in this engine whatever fadeOut says; randomness is not used.</summary>
        public static Tween DOShakePosition(this Camera camera, float duration, float strength, int vibrato, float randomness, bool fadeOut) =>
            DOTween.Shake(camera, camera.transform, Vector3.one * strength, duration, vibrato);

        public static int DOKill(this Transform t, bool complete = false) => DOTween.Kill(t, complete);
        public static int DOKill(this Material m, bool complete = false) => DOTween.Kill(m, complete);

        public static Tween DOColor(this Material m, Color end, float duration) => DOTween.To(m, () => m.color, c => m.color = c, end, duration);
        public static Tween DOFade(this Material m, float end, float duration) => DOTween.To(m, () => m.color.a, a => m.color.a = a, end, duration);
        public static Tween DOColor(this Image image, Color end, float duration) => DOTween.To(image, () => image.color, c => image.color = c, end, duration);
    }
}
