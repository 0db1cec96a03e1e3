// Stand-in for DOTween (DG.Tweening): the shortcut and settings extensions that src calls.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var tween = new Tweener(target, target.alpha, endValue, duration, a => target.alpha = a);
            return DOTween.Add(tween);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onComplete = action;
            return t;
        }

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            if (t != null)
                t.id = objectId;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Waits while the tween is alive and not complete.
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitForTween(t);

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween _tween;
            public WaitForTween(Tween tween) { _tween = tween; }
            public override bool keepWaiting => _tween != null && _tween.Active && !_tween.Completed;
        }
    }
}
