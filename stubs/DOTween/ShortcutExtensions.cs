// Stand-in for DOTween's shortcut extensions (ShortcutExtensions and the UI module) on Transform,
// RectTransform, Graphic (Image, Text) and Slider, plus DOKill on any component.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static float LerpF(float a, float b, float k) { return a + (b - a) * k; }
        private static Vector2 LerpV2(Vector2 a, Vector2 b, float k) { return new Vector2(LerpF(a.x, b.x, k), LerpF(a.y, b.y, k)); }
        private static Vector3 LerpV3(Vector3 a, Vector3 b, float k) { return new Vector3(LerpF(a.x, b.x, k), LerpF(a.y, b.y, k), LerpF(a.z, b.z, k)); }
        private static Color LerpC(Color a, Color b, float k) { return new Color(LerpF(a.r, b.r, k), LerpF(a.g, b.g, k), LerpF(a.b, b.b, k), LerpF(a.a, b.a, k)); }

        private static Tweener F(Component c, DOGetter<float> get, DOSetter<float> set, float end, float d)
        {
            return new TweenerCore<float, float, FloatOptions>(c, get, set, end, d, LerpF);
        }

        private static Tweener V3(Component c, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float d)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(c, get, set, end, d, LerpV3);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localScale.y, y => { Vector3 s = t.localScale; t.localScale = new Vector3(s.x, y, s.z); }, endValue, duration);
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(t, () => t.position,
                v => t.position = snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localPosition.x, x => { Vector3 p = t.localPosition; t.localPosition = new Vector3(x, p.y, p.z); }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localPosition.y, y => { Vector3 p = t.localPosition; t.localPosition = new Vector3(p.x, y, p.z); }, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, LerpV2);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration)
        {
            return F(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
        {
            return F(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return F(g, () => g.color.a, a => { Color c = g.color; g.color = new Color(c.r, c.g, c.b, a); }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(g, () => g.color, c => g.color = c, endValue, duration, LerpC);
        }

        public static Tweener DOValue(this Slider s, float endValue, float duration)
        {
            return F(s, () => s.value, v => s.value = v, endValue, duration);
        }

        // Kills the tweens whose target is this component; complete jumps them to their end and runs OnComplete.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(t => ReferenceEquals(t.target, target), complete);
        }
    }
}
