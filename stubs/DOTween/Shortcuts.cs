// Stands in for DOTween's shortcut extensions (Transform, CanvasGroup, UI Graphic/Text, TextMeshPro).
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Float(DOGetter<float> g, DOSetter<float> s, float end, float duration, UnityEngine.Object target) { return TweenManager.Make(g, s, end, duration, TweenManager.Lerp, target); }
        static Tweener Vector(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration, UnityEngine.Object target) { return TweenManager.Make(g, s, end, duration, TweenManager.Lerp, target); }
        static float Snap(float v, bool snapping) { return snapping ? MathF.Round(v) : v; }
        static float Wrap(float d) { return ((d % 360) + 540) % 360 - 180; }
        static Vector3 Shortest(Vector3 from, Vector3 to) { return new Vector3(from.x + Wrap(to.x - from.x), from.y + Wrap(to.y - from.y), from.z + Wrap(to.z - from.z)); }

        public static void DOKill(this Component target) { TweenManager.Kill(target); }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(() => target.alpha, x => target.alpha = x, endValue, duration, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(() => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return TweenManager.Make(() => target.color, x => target.color = x, endValue, duration, TweenManager.Lerp, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(() => target.localScale, x => target.localScale = x, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(() => target.localPosition, x => target.localPosition = x, endValue, duration, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(() => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(() => target.localPosition.y, x => { Vector3 p = target.localPosition; p.y = Snap(x, snapping); target.localPosition = p; }, endValue, duration, target);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return Float(() => target.localPosition.z, x => { Vector3 p = target.localPosition; p.z = x; target.localPosition = p; }, endValue, duration, target);
        }

        // Fast turns each angle the short way round.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is never read, so every mode turns each angle the short way. In
            // DOTween, FastBeyond360 can turn past a full circle, and the axis-add modes add the
            // angles to the current rotation.
            Vector3 start = Vector3.zero, to = endValue;
            var tw = new Tweener { duration = duration, target = target, hasTarget = true };
            tw.startup = () =>
            {
                start = target.localRotation.eulerAngles;
                to = Shortest(start, endValue);
            };
            tw.apply = e => target.localRotation = Quaternion.Euler(TweenManager.Lerp(start, to, e));
            return TweenManager.Register(tw);
        }

        // Turns the transform to face a world point; a constraint keeps the turn on its axes only.
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None)
        {
            Vector3 start = Vector3.zero, to = Vector3.zero;
            var tw = new Tweener { duration = duration, target = target, hasTarget = true };
            tw.startup = () =>
            {
                start = target.rotation.eulerAngles;
                Vector3 look = Quaternion.LookRotation(towards - target.position).eulerAngles;
                if (axisConstraint != AxisConstraint.None)
                {
                    if ((axisConstraint & AxisConstraint.X) == 0) look.x = start.x;
                    if ((axisConstraint & AxisConstraint.Y) == 0) look.y = start.y;
                    if ((axisConstraint & AxisConstraint.Z) == 0) look.z = start.z;
                }
                to = Shortest(start, look);
            };
            tw.apply = e => target.rotation = Quaternion.Euler(TweenManager.Lerp(start, to, e));
            return TweenManager.Register(tw);
        }

        public static Tweener DOText(this TMP_Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None)
        {
            // richTextEnabled is ignored here, so rich text tags are written in one character at a
            // time like plain text. DOTween interprets tags while animating when this flag is
            // true.
            return Text(() => target.text, x => target.text = x, endValue, duration, scrambleMode, target);
        }

        static readonly System.Random scrambleRandom = new System.Random();

        // The end text is written in from the left; the rest shows the old text or scrambled characters.
        static Tweener Text(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration, ScrambleMode mode, UnityEngine.Object target)
        {
            endValue ??= "";
            string start = "";
            // Only All scrambles here. Uppercase, Lowercase, Numerals and Custom fall back to
            // showing the old text, while DOTween scrambles them with their own character sets.
            string chars = mode == ScrambleMode.All ? "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789" : null;
            var tw = new Tweener { duration = duration, target = target, hasTarget = true };
            tw.startup = () => start = getter() ?? "";
            tw.apply = e =>
            {
                int n = e >= 1 ? endValue.Length : Math.Clamp((int)(endValue.Length * e), 0, endValue.Length);
                string rest;
                if (n == endValue.Length) rest = "";
                else if (!string.IsNullOrEmpty(chars))
                {
                    var buf = new char[endValue.Length - n];
                    for (int i = 0; i < buf.Length; i++) buf[i] = chars[scrambleRandom.Next(chars.Length)];
                    rest = new string(buf);
                }
                else rest = start.Length > n ? start.Substring(n) : "";
                setter(endValue.Substring(0, n) + rest);
            };
            return TweenManager.Register(tw);
        }
    }
}
