// Stand-in for DOTween (DG.Tweening): the shortcuts that src/ calls. Tweens advance with the engine's
// frame time from a hidden object's Update, go linearly from the value at their first update, end
// exactly on the end value and then call OnComplete; a tween whose target was destroyed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public delegate void TweenCallback ();

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public class Tween {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        /// <summary>Reads the start value and returns what sets the value at a fraction from 0 to 1.</summary>
        internal Func<Action<float>> begin;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        public Tween OnComplete (TweenCallback action) {
            onComplete = action;
            return this;
        }
    }

    internal class DOTweenComponent : MonoBehaviour {
        private static DOTweenComponent instance;
        private static List<Tween> tweens = new List<Tween>();

        internal static Tween Add (UnityEngine.Object target, float duration, Func<Action<float>> begin) {
            if (instance == null) {
                instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
                DontDestroyOnLoad(instance.gameObject);
            }
            var tween = new Tween { target = target, duration = duration, begin = begin };
            tweens.Add(tween);
            return tween;
        }

        private void Update () {
            foreach (Tween t in tweens.ToList()) {
                if (t.target == null) {
                    tweens.Remove(t);
                    continue;
                }
                t.apply ??= t.begin();
                t.elapsed += Time.deltaTime;
                float k = t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
                t.apply(k);
                if (k >= 1) {
                    tweens.Remove(t);
                    t.onComplete?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions {
        private static Vector3 Lerp (Vector3 a, Vector3 b, float k) => k >= 1 ? b : a + (b - a) * k;
        private static float Lerp (float a, float b, float k) => k >= 1 ? b : a + (b - a) * k;

        private static Tween Move (Component target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 to) =>
            DOTweenComponent.Add(target, duration, () => {
                Vector3 from = get();
                return k => set(Lerp(from, to, k));
            });

        public static Tween DOMove (this Transform target, Vector3 endValue, float duration) =>
            Move(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tween DOLocalMove (this Transform target, Vector3 endValue, float duration) =>
            Move(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);

        public static Tween DOLocalMoveY (this Transform target, float endValue, float duration) =>
            Move(target, duration, () => target.localPosition, v => target.localPosition = new Vector3(target.localPosition.x, v.y, target.localPosition.z), new Vector3(0, endValue));

        public static Tween DOScale (this Transform target, Vector3 endValue, float duration) =>
            Move(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tween DOAnchorPos (this RectTransform target, Vector2 endValue, float duration) =>
            Move(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue);

        public static Tween DOAnchorPosY (this RectTransform target, float endValue, float duration) =>
            Move(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v.y), new Vector2(0, endValue));

        /// <summary>Fast turns the shorter way round.</summary>
        private static Tween Turn (Transform target, float duration, Func<Quaternion> get, Action<Quaternion> set, float to) =>
            DOTweenComponent.Add(target, duration, () => {
                float from = get().eulerAngles.z, turn = ((to - from) % 360 + 540) % 360 - 180;
                return k => set(Quaternion.Euler(0, 0, k >= 1 ? to : from + turn * k));
            });

        /// <summary>
        /// mode is ignored and only endValue's z is used, so every call turns the shorter way about
        /// z, unlike DOTween, where FastBeyond360 can turn past a full circle; from 350 to 10, Turn
        /// gives ((10 - 350) % 360 + 540) % 360 - 180 = 20 degrees.
        /// </summary>
        public static Tween DOLocalRotate (this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Turn(target, duration, () => target.localRotation, q => target.localRotation = q, endValue.z);

        public static Tween DORotate (this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Turn(target, duration, () => target.rotation, q => target.rotation = q, endValue.z);

        private static Tween Fade (Component target, float duration, Func<Color> get, Action<Color> set, float to) =>
            DOTweenComponent.Add(target, duration, () => {
                float from = get().a;
                return k => {
                    Color c = get();
                    c.a = Lerp(from, to, k);
                    set(c);
                };
            });

        public static Tween DOFade (this SpriteRenderer target, float endValue, float duration) =>
            Fade(target, duration, () => target.color, c => target.color = c, endValue);

        public static Tween DOFade (this Image target, float endValue, float duration) =>
            Fade(target, duration, () => target.color, c => target.color = c, endValue);

        public static Tween DOFade (this TextMeshProUGUI target, float endValue, float duration) =>
            Fade(target, duration, () => target.color, c => target.color = c, endValue);

        /// <summary>Moves the camera at random within the strength, then puts it back.</summary>
        public static Tween DOShakePosition (this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            DOTweenComponent.Add(target, duration, () => {
                Vector3 from = target.transform.position;
                return k => {
                    float power = k >= 1 ? 0 : fadeOut ? 1 - k : 1;
                    // vibrato and randomness are ignored: each frame takes a fresh offset, where
                    // DOTween uses them to set how many shakes there are and how far their
                    // direction wanders.
                    Vector3 shake = new Vector3(strength.x * UnityEngine.Random.Range(-1f, 1f), strength.y * UnityEngine.Random.Range(-1f, 1f), 0);
                    target.transform.position = from + shake * power;
                };
            });
    }
}
