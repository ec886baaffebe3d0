// Stands in for DOTween's core: tweens, sequences, eases, settings, and the hidden driver that runs them each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Unlike DOTween's Ease, this one has no Elastic or Flash eases.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }
    /// <summary>
    /// DOTween's LoopType also has Incremental; here only Restart and Yoyo exist.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast }
    [Flags] public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8 }
    public enum ScrambleMode { None, All }

    static class EaseMath
    {
        // Eases come in In/Out/InOut triplets built from one In curve.
        public static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear) return t;
            int i = (ease == Ease.Unset ? Ease.OutQuad : ease) - Ease.InSine;
            int family = i / 3;
            switch (i % 3)
            {
                case 0: return In(family, t);
                case 1: return 1 - In(family, 1 - t);
                // For InOutBack this mirrors plain InBack, so the overshoot is smaller than in
                // DOTween, whose InOutBack scales it by 1.525.
                default: return t < 0.5f ? In(family, 2 * t) / 2 : 1 - In(family, 2 - 2 * t) / 2;
            }
        }

        static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1 - MathF.Cos(t * MathF.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
                case 6: return 1 - MathF.Sqrt(1 - t * t);
                case 7: return t * t * (2.70158f * t - 1.70158f);
                default: return 1 - OutBounce(1 - t);
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    public abstract class Tween
    {
        internal float duration, delay, time;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool unscaled, started, completed, active = true;
        internal TweenCallback onComplete;
        internal Object target;
        internal bool hasTarget;
        internal Sequence sequence;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }
        internal float Evaluate(float t) { return curve != null ? curve.Evaluate(t) : EaseMath.Evaluate(ease, t); }
        internal abstract void Startup();
        internal abstract void Render(float position);

        // Moves to a time counted from the tween's creation (delay included); true once at its end.
        internal bool Goto(float newTime)
        {
            time = newTime;
            float t = time - delay;
            if (t < 0) return false;
            if (!started) { started = true; Startup(); }
            bool end = duration <= 0 || (loops >= 0 && t >= duration * loops);
            int loop = end ? Math.Max(loops, 1) - 1 : (int)(t / duration);
            float pos = end ? 1 : t / duration - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = 1 - pos;
            Render(pos);
            return end;
        }

        internal void Step(float dt)
        {
            if (hasTarget && target == null) { Stop(); return; }
            if (Goto(time + dt)) Finish();
        }

        internal void Finish()
        {
            completed = true;
            Stop();
            onComplete?.Invoke();
        }

        internal virtual void Stop() { active = false; }
    }

    // A tween of one value: Startup reads where it starts, Apply sets the eased value.
    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;
        internal override void Startup() { startup?.Invoke(); }
        internal override void Render(float position) { apply(Evaluate(position)); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float at, Tween tween)>();
        float lastStart;

        internal Sequence() { ease = Ease.Linear; }

        internal override void Startup() { }

        internal override void Render(float position)
        {
            float local = Evaluate(position) * duration;
            foreach (var (at, t) in items)
            {
                if (!t.active || (t.hasTarget && t.target == null)) continue;
                float lt = local - at;
                if (lt < 0) { if (t.started) t.Render(0); t.completed = false; continue; }
                if (t.completed && lt >= t.FullDuration) continue;
                bool was = t.completed;
                t.completed = t.Goto(Math.Min(lt, t.FullDuration));
                if (t.completed && !was) t.onComplete?.Invoke();
            }
        }

        internal override void Stop()
        {
            base.Stop();
            foreach (var item in items) item.tween.active = false;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.sequence = this;
            t.time = 0;
            items.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + (t.loops < 0 ? t.delay + t.duration : t.FullDuration));
            return this;
        }

        public Sequence Append(Tween t) { lastStart = duration; return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert(lastStart, t); }
    }

    // Runs every tween from one MonoBehaviour of its own, kept across scene loads.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime); }
    }

    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;
        static bool hooked;

        internal static void EnsureDriver()
        {
            if (!hooked) { hooked = true; UnityEngine.StandIn.Host.Resetting += tweens.Clear; }
            if (driver != null) return;
            var go = new GameObject("[DOTween]");
            driver = go.AddComponent<DOTweenComponent>();
            Object.DontDestroyOnLoad(go);
        }

        // A zero duration applies its end value at once; OnComplete still fires on the next update.
        internal static T Register<T>(T t) where T : Tween
        {
            EnsureDriver();
            tweens.Add(t);
            if (t.duration <= 0 && !(t is Sequence)) { t.started = true; t.Startup(); t.Render(1); }
            return t;
        }

        internal static void Update(float dt, float unscaledDt)
        {
            foreach (Tween t in tweens.ToArray())
                if (t.active && t.sequence == null)
                {
                    // Safe mode: a tween whose target throws is killed, the others go on.
                    try { t.Step(t.unscaled ? unscaledDt : dt); }
                    catch (Exception e) { t.active = false; Debug.LogWarning("DOTween: tween killed: " + e.Message); }
                }
            tweens.RemoveAll(t => !t.active || t.sequence != null);
        }

        // Kills the running tweens of the target.
        internal static void Kill(Object target)
        {
            foreach (Tween t in tweens) if (t.active && t.sequence == null && t.hasTarget && t.target == target) t.Stop();
        }

        internal static Tweener Make<TV>(DOGetter<TV> getter, DOSetter<TV> setter, TV endValue, float duration, Func<TV, TV, float, TV> lerp, Object target)
        {
            TV start = default;
            var tw = new Tweener { duration = duration, target = target, hasTarget = !ReferenceEquals(target, null) };
            tw.startup = () => start = getter();
            tw.apply = e => setter(lerp(start, endValue, e));
            return Register(tw);
        }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t)); }
        internal static Color Lerp(Color a, Color b, float t) { return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t)); }
    }

    public static class DOTween
    {
        /// <summary>
        /// DOTween.Init takes optional recycling, safe-mode and log settings and returns an object
        /// for further setup; this one takes no arguments and returns nothing.
        /// </summary>
        public static void Init() { TweenManager.EnsureDriver(); }
        public static Sequence Sequence() { return TweenManager.Register(new Sequence()); }
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) { return TweenManager.Make(getter, setter, endValue, duration, TweenManager.Lerp, null); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.curve = animCurve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        /// <summary>
        /// Only a UnityEngine.Object is kept as the target here, and any other object gives no
        /// target, whereas DOTween accepts any object as a target.
        /// </summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target as Object; t.hasTarget = t.target is object; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        // Accepts null, as fields are killed before their first tween.
        public static void Kill(this Tween t)
        {
            // DOTween's Kill also takes a complete flag that first sends the tween to its end;
            // here a killed tween simply stops where it is.
            if (t != null && t.active) t.Stop();
        }

        public static float Duration(this Tween t, bool includeLoops = true) { return includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops) : t.duration; }
    }
}
