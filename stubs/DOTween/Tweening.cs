// Stand-in for DOTween (DG.Tweening): the shortcuts the project calls. Tweens run linearly, advance
// each frame through a hidden runner object and drop when their target is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        public TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
        internal UnityEngine.Object m_Target;
        internal float m_Duration;
        internal float m_Elapsed;
        internal Func<Action<float>> m_Begin;
        internal Action<float> m_Apply;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenRunner.Add(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return k => target.localPosition = Vector3.Lerp(from, endValue, k);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenRunner.Add(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return k => target.localScale = Vector3.Lerp(from, endValue, k);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, Vector3.one * endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration) { return Fade(target, endValue, duration); }
        public static Tweener DOFade(this Text target, float endValue, float duration) { return Fade(target, endValue, duration); }

        private static Tweener Fade(Graphic target, float endValue, float duration)
        {
            return TweenRunner.Add(target, duration, () =>
            {
                float from = target.color.a;
                return k =>
                {
                    Color c = target.color;
                    c.a = Mathf.Lerp(from, endValue, k);
                    target.color = c;
                };
            });
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        private static readonly List<Tweener> s_Tweens = new List<Tweener>();
        private static TweenRunner s_Runner;

        internal static Tweener Add(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            if (!s_Runner)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<TweenRunner>();
            }
            Tweener t = new Tweener { m_Target = target, m_Duration = duration, m_Begin = begin };
            s_Tweens.Add(t);
            return t;
        }

        void Update()
        {
            foreach (Tweener t in s_Tweens.ToArray())
            {
                if (!t.m_Target)
                {
                    s_Tweens.Remove(t);
                    continue;
                }
                if (null == t.m_Apply) { t.m_Apply = t.m_Begin(); }
                t.m_Elapsed += Time.deltaTime;
                // Progress goes straight into Lerp, so every tween here moves linearly; DOTween
                // applies an ease, Ease.OutQuad unless one is set, so in-between values differ
                // from the library's while start and end values match.
                t.m_Apply(t.m_Duration <= 0 ? 1f : Mathf.Clamp01(t.m_Elapsed / t.m_Duration));
                if (t.m_Elapsed >= t.m_Duration)
                {
                    s_Tweens.Remove(t);
                    if (null != t.onComplete) { t.onComplete(); }
                }
            }
        }
    }
}
