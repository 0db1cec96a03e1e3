// Stand-in for DOTween (DG.Tweening): tweens advanced in game time by a hidden runner.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        // -999 until an int id is set: a kill by -999 hits every tween that has none.
        public int intId = -999;
        public object id;
        public object target;
        public TweenCallback onComplete;

        internal bool Active = true;
        internal bool Completed;

        // Moves on by deltaTime; true once the end is reached.
        internal abstract bool Advance(float deltaTime);
        internal abstract void GoToEnd();

        internal void Complete()
        {
            Completed = true;
            onComplete?.Invoke();
        }
    }

    // A float that goes linearly from its start to its end value over the duration.
    public sealed class Tweener : Tween
    {
        readonly float _from;
        readonly float _to;
        readonly float _duration;
        readonly Action<float> _set;
        double _elapsed;

        internal Tweener(object target, float from, float to, float duration, Action<float> set)
        {
            this.target = target;
            _from = from;
            _to = to;
            _duration = duration;
            _set = set;
        }

        internal override bool Advance(float deltaTime)
        {
            _elapsed += deltaTime;
            // Frames are 1/60 s, so a whole number of them is allowed a rounding error.
            if (_elapsed >= _duration - 1e-6)
            {
                GoToEnd();
                return true;
            }
            _set(Mathf.Lerp(_from, _to, (float)(_elapsed / _duration)));
            return false;
        }

        internal override void GoToEnd()
        {
            _elapsed = _duration;
            _set(_to);
        }
    }

    public static class DOTween
    {
        static readonly List<(Tween tween, int frame)> _tweens = new List<(Tween, int)>();
        static TweenRunner _runner;

        static DOTween()
        {
            Host.Resetting += Clear;
        }

        static void Clear()
        {
            _tweens.Clear();
            _runner = null;
        }

        // Kills every live tween whose intId (given as a boxed int), id or target equals targetOrId.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
                return 0;
            var hits = _tweens.Select(p => p.tween).Where(t => t.Active &&
                ((targetOrId is int n && t.intId == n) || Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))).ToList();
            foreach (var t in hits)
            {
                if (complete && !t.Completed)
                {
                    t.GoToEnd();
                    Finish(t);
                }
                Remove(t);
            }
            return hits.Count;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            _tweens.Add((tween, Time.frameCount));
            if (_runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            return tween;
        }

        // Tweens start moving on the frame after the one that made them.
        internal static void Update()
        {
            int now = Time.frameCount;
            foreach (var (t, frame) in _tweens.ToList())
            {
                if (!t.Active || frame >= now)
                    continue;
                if (t.target is UnityEngine.Object o && o == null)
                {
                    Remove(t);
                    continue;
                }
                if (t.Advance(Time.deltaTime))
                {
                    Finish(t);
                    Remove(t);
                }
            }
        }

        static void Finish(Tween t)
        {
            try
            {
                t.Complete();
            }
            catch (Exception e)
            {
                Debug.LogError($"{e.GetType().Name}: {e.Message} (DOTween OnComplete)\n{e.StackTrace}");
            }
        }

        static void Remove(Tween t)
        {
            t.Active = false;
            _tweens.RemoveAll(p => p.tween == t);
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        void Update() => DOTween.Update();
    }
}
