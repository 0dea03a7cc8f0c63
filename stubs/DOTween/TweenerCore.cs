// Stand-in for DOTween's TweenerCore (DG.Tweening.Core) and plugin option types (DG.Tweening.Plugins.Options):
// the value tweener behind DOTween.To and every shortcut.
using System;

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// These option structs are empty here, while DOTween's carry settings such as snapping, and
    /// alphaOnly for colors.
    /// </summary>
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly DOGetter<T1> getter;
        private readonly DOSetter<T1> setter;
        private readonly Func<T1, T2, float, T1> lerp;
        private readonly T2 endValue;
        private T1 startValue;

        internal TweenerCore(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup() { startValue = getter(); }

        internal override void Apply(float pos) { setter(lerp(startValue, endValue, EaseCurves.Evaluate(easeType, pos / duration))); }

        internal override void ApplyEnd() { setter(endValue is T1 end ? end : lerp(startValue, endValue, 1f)); }
    }
}
