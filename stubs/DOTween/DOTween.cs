// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Sequence, the DOTween manager driven by
// UnityEngine.EngineLoop.TweenStep on the virtual clock, Ease curves and the tween settings extensions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal Ease easeType = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true, started, nested;
        internal double position;

        internal Tween() { DOTween.Add(this); }

        internal abstract void Startup();
        internal abstract void Apply(float pos);
        internal abstract void ApplyEnd();

        // Moves the tween to pos seconds after its start; false once it has ended (completed or stopped).
        // Positions are summed 0.02 s frame steps, so an end within 0.1 ms counts as reached.
        internal bool Goto(double pos)
        {
            if (!active) return false;
            if (target is UnityEngine.Object o && o == null) { active = false; return false; }
            if (!started) { started = true; Startup(); }
            position = pos;
            if (pos < duration - 1e-4) { Apply((float)pos); return true; }
            active = false;
            ApplyEnd();
            onComplete?.Invoke();
            return false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();

        internal Sequence() { easeType = Ease.Linear; }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Detach(t);
            t.nested = true;
            children.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        internal override void Startup() { }

        /// <summary>
        /// Children receive the sequence's own elapsed time with no easing, so SetEase on a
        /// Sequence changes nothing in this stub, whereas DOTween applies a sequence's ease to its
        /// whole timeline.
        /// </summary>
        internal override void Apply(float pos)
        {
            foreach (KeyValuePair<float, Tween> c in children.ToArray())
                if (pos >= c.Key) c.Value.Goto((double)pos - c.Key);
        }

        internal override void ApplyEnd()
        {
            foreach (KeyValuePair<float, Tween> c in children.ToArray()) c.Value.Goto(double.PositiveInfinity);
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        // (Re)subscribes on every creation, so a loop reset that clears TweenStep's handlers does not stop tweening.
        internal static void Add(Tween t)
        {
            tweens.Add(t);
            EngineLoop.TweenStep -= Step;
            EngineLoop.TweenStep += Step;
        }

        internal static void Detach(Tween t) { tweens.Remove(t); }

        public static Sequence Sequence() { return new Sequence(); }

        public static Core.TweenerCore<float, float, Plugins.Options.FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Core.TweenerCore<float, float, Plugins.Options.FloatOptions>(null, getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        // Kills every tween (hosts call it when they reset the engine loop).
        public static int KillAll(bool complete = false) { return Kill(t => true, complete); }

        internal static int Kill(Func<Tween, bool> match, bool complete)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.nested || !match(t)) continue;
                n++;
                if (complete) Run(t, double.PositiveInfinity);
                t.active = false;
            }
            tweens.RemoveAll(t => !t.active);
            return n;
        }

        private static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
                if (t.active && !t.nested) Run(t, t.position + dt);
            tweens.RemoveAll(t => !t.active);
        }

        // As DOTween's safe mode: an error inside a tween or its callback stops that tween and is reported.
        private static void Run(Tween t, double pos)
        {
            try { t.Goto(pos); }
            catch (Exception e)
            {
                t.active = false;
                EngineLoop.LogSink?.Invoke("DOTween: tween stopped after an error: " + e);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    internal static class EaseCurves
    {
        private const float C1 = 1.70158f, C2 = C1 * 1.525f, C3 = C1 + 1f, C4 = 2f * MathF.PI / 3f, C5 = 2f * MathF.PI / 4.5f;

        private static float In(float p, float t) { return MathF.Pow(t, p); }
        private static float Out(float p, float t) { return 1f - MathF.Pow(1f - t, p); }
        private static float InOut(float p, float t) { return t < 0.5f ? MathF.Pow(2f, p - 1f) * MathF.Pow(t, p) : 1f - MathF.Pow(2f - 2f * t, p) / 2f; }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        internal static float Evaluate(Ease e, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InQuad: return In(2, t);
                case Ease.InOutQuad: return InOut(2, t);
                case Ease.InCubic: return In(3, t);
                case Ease.OutCubic: return Out(3, t);
                case Ease.InOutCubic: return InOut(3, t);
                case Ease.InQuart: return In(4, t);
                case Ease.OutQuart: return Out(4, t);
                case Ease.InOutQuart: return InOut(4, t);
                case Ease.InQuint: return In(5, t);
                case Ease.OutQuint: return Out(5, t);
                case Ease.InOutQuint: return InOut(5, t);
                case Ease.InExpo: return MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo: return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc: return t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f : (MathF.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
                case Ease.InElastic: return -MathF.Pow(2f, 10f * t - 10f) * MathF.Sin((10f * t - 10.75f) * C4);
                case Ease.OutElastic: return MathF.Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * C4) + 1f;
                case Ease.InOutElastic:
                    return t < 0.5f ? -(MathF.Pow(2f, 20f * t - 10f) * MathF.Sin((20f * t - 11.125f) * C5)) / 2f
                                    : MathF.Pow(2f, -20f * t + 10f) * MathF.Sin((20f * t - 11.125f) * C5) / 2f + 1f;
                case Ease.InBack: return C3 * t * t * t - C1 * t * t;
                case Ease.OutBack: return 1f + C3 * MathF.Pow(t - 1f, 3f) + C1 * MathF.Pow(t - 1f, 2f);
                case Ease.InOutBack:
                    return t < 0.5f ? 4f * t * t * ((C2 + 1f) * 2f * t - C2) / 2f
                                    : (MathF.Pow(2f * t - 2f, 2f) * ((C2 + 1f) * (2f * t - 2f) + C2) + 2f) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return Out(2, t); // Unset and OutQuad: DOTween's default ease
            }
        }
    }
}
