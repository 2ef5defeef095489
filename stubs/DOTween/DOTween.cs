// Stand-in for DOTween (Demigiant's tweening library, DG.Tweening), written here from the calls
// the app makes; not the library's code. A tween moves a value from where it is when it starts
// (after its delay) to its end value over its duration, eased, looping as asked; sequences run
// their parts on one timeline. Tweens are driven once a frame by a hidden runner object; one
// whose target was destroyed, or whose setter throws, is dropped as the library's safe mode does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, OutQuad, OutCubic }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public abstract class Tween
    {
        internal float mDuration, mDelay, mPosition;
        internal int mLoops = 1;
        internal LoopType mLoopType;
        internal Ease mEase = Ease.OutQuad;
        internal object mTarget;
        internal bool mPlaying = true, mKilled, mStarted, mInSequence, mCompleted;
        internal TweenCallback mOnComplete;

        /// <summary>Takes the start value, the first time the tween is reached.</summary>
        internal abstract void Begin();
        /// <summary>Shows the tween at a time within one loop, 0..duration.</summary>
        internal abstract void Render(float loopTime);

        /// <summary>Loops counted: infinite ones once inside a sequence.</summary>
        private int LoopCount { get { return mLoops < 0 ? (mInSequence ? 1 : int.MaxValue) : Math.Max(1, mLoops); } }
        /// <summary>Its target (or, in a sequence, a part's target) was destroyed.</summary>
        internal virtual bool TargetGone { get { return mTarget is UnityEngine.Object o && o == null; } }
        internal float FullDuration { get { int n = LoopCount; return n == int.MaxValue ? float.PositiveInfinity : mDelay + mDuration * n; } }

        /// <summary>Moves to a time counted from the tween's creation (its delay included).</summary>
        internal void Goto(float position)
        {
            mPosition = position;
            float p = position - mDelay;
            if (p < 0) return;
            if (!mStarted) { mStarted = true; Begin(); }
            if (mDuration <= 0) { Render(0); return; }
            int loops = LoopCount;
            long index = (long)(p / mDuration);
            float inLoop = p - index * mDuration;
            if (index >= loops) { index = loops - 1; inLoop = mDuration; }
            Render(mLoopType == LoopType.Yoyo && index % 2 == 1 ? mDuration - inLoop : inLoop);
        }

        /// <summary>Back to the start value (a looping sequence starting over).</summary>
        internal virtual void Rewind()
        {
            if (mStarted) Render(0);
            mCompleted = false;
        }

        internal void FireComplete()
        {
            if (mCompleted) return;
            mCompleted = true;
            mOnComplete?.Invoke();
        }

        /// <summary>Stops the tween for good; with complete, it first jumps to its end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (mKilled) return;
            if (complete)
            {
                if (!float.IsInfinity(FullDuration)) Goto(FullDuration);
                FireComplete();
            }
            mKilled = true;
        }

        internal float Eased(float t)
        {
            switch (mEase)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        /// <summary>Starts from the given value instead of the one found when the tween starts.</summary>
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1);
    }

    /// <summary>A tween of one value read and written through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> mGetter;
        private readonly DOSetter<T> mSetter;
        private readonly Func<T, T, float, T> mLerp;
        private readonly T mEnd;
        private T mStart;
        private bool mHasStart;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, object target)
        {
            mGetter = getter; mSetter = setter; mEnd = end; mDuration = duration; mLerp = lerp; mTarget = target;
        }

        internal override void Begin() { if (!mHasStart) mStart = mGetter(); }
        internal override void Render(float loopTime)
        {
            float t = mDuration <= 0 ? 1f : Mathf.Clamp01(loopTime / mDuration);
            mSetter(mLerp(mStart, mEnd, Eased(t)));
        }

        /// <summary>
        /// Unlike DOTween, which also rewinds the tween when its start value changes, this stub
        /// only replaces the stored start (and the duration when it is positive). A tween already
        /// under way keeps its position and jumps to the new curve.
        /// </summary>
        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            mStart = (T)newStartValue;
            mHasStart = true;
            if (newDuration > 0) mDuration = newDuration;
            return this;
        }
    }

    /// <summary>Tweens and callbacks on one timeline: Append puts a tween after the others, Join
    /// beside the last one put, AppendInterval adds a wait, InsertCallback calls at a time.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item { public float At; public Tween Tween; public TweenCallback Callback; }
        private readonly List<Item> mItems = new List<Item>();
        private float mLastAt, mRendered = -1f;

        internal Sequence() { mEase = Ease.Linear; }

        public Sequence Append(Tween t) { return Put(t, mDuration); }
        public Sequence Join(Tween t) { return Put(t, mLastAt); }
        public Sequence AppendInterval(float interval) { mDuration += interval; return this; }
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            mItems.Add(new Item { At = atPosition, Callback = callback });
            mDuration = Math.Max(mDuration, atPosition);
            return this;
        }

        private Sequence Put(Tween t, float at)
        {
            if (t == null || t.mInSequence) return this;
            t.mInSequence = true;
            DOTweenRunner.Remove(t);
            mItems.Add(new Item { At = at, Tween = t });
            mLastAt = at;
            mDuration = Math.Max(mDuration, at + t.FullDuration);
            return this;
        }

        internal override void Begin() { }
        internal override bool TargetGone { get { return mItems.Exists(i => i.Tween != null && i.Tween.TargetGone); } }

        internal override void Render(float loopTime)
        {
            if (loopTime < mRendered)
            {
                Advance(mDuration);
                Rewind();
            }
            Advance(loopTime);
        }

        private void Advance(float time)
        {
            foreach (var item in mItems.ToArray())
            {
                if (item.Tween != null)
                {
                    var t = item.Tween;
                    float local = time - item.At;
                    if (t.mKilled || (local < 0 && !t.mStarted)) continue;
                    t.Goto(Mathf.Clamp(local, 0, t.FullDuration));
                    if (local >= t.FullDuration) t.FireComplete();
                }
                else if (item.At <= time && item.At > mRendered) item.Callback?.Invoke();
            }
            mRendered = time;
        }

        internal override void Rewind()
        {
            for (int i = mItems.Count - 1; i >= 0; i--) mItems[i].Tween?.Rewind();
            mRendered = -1f;
            mCompleted = false;
        }
    }

    /// <summary>The hidden object whose Update drives the tweens that are not inside a sequence.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private static DOTweenRunner sRunner;
        private static readonly List<Tween> sTweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (sRunner == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                sRunner = go.AddComponent<DOTweenRunner>();
            }
            sTweens.Add(t);
        }
        internal static void Remove(Tween t) { sTweens.Remove(t); }
        internal static IEnumerable<Tween> Active { get { return sTweens.ToArray(); } }

        /// <summary>A new run of the program (the engine shut down) starts with no tweens.</summary>
        private void OnDestroy() { if (sRunner == this) sTweens.Clear(); }

        private void Update()
        {
            foreach (var t in sTweens.ToArray())
            {
                if (!t.mKilled && t.mPlaying) Step(t, Time.deltaTime);
                if (t.mKilled) sTweens.Remove(t);
            }
        }

        private static void Step(Tween t, float dt)
        {
            if (t.TargetGone) { t.mKilled = true; return; }
            try
            {
                float end = t.FullDuration;
                t.Goto(Math.Min(t.mPosition + dt, end));
                if (t.mPosition >= end)
                {
                    t.FireComplete();
                    t.mKilled = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween stopped: " + e.Message);
                t.mKilled = true;
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new Sequence();
            DOTweenRunner.Add(s);
            return s;
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, Vector2.LerpUnclamped, null);
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, object target)
        {
            var t = new ValueTweener<T>(getter, setter, end, duration, lerp, target);
            DOTweenRunner.Add(t);
            return t;
        }

        /// <summary>Kills the running tweens of a target (not those inside a sequence).</summary>
        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in DOTweenRunner.Active)
                if (!t.mKilled && ReferenceEquals(t.mTarget, target)) { t.Kill(complete); n++; }
            return n;
        }
    }

    /// <summary>The fluent settings and controls of a tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.mLoops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.mLoopType = loopType; return t.SetLoops(loops); }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.mEase = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.mDelay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.mOnComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.mPlaying = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.mPlaying = false; return t; }
    }

    /// <summary>The tweens the app starts on engine objects.</summary>
    public static class ShortcutExtensions
    {
        private static float Snap(float v, bool snapping) { return snapping ? Mathf.Round(v) : v; }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(() => target.alpha, v => target.alpha = v, endValue, duration, Mathf.LerpUnclamped, target);
        }
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Make(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Mathf.LerpUnclamped, target);
        }
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Make(() => target.color, v => target.color = v, endValue, duration, Color.Lerp, target);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.anchoredPosition, v => target.anchoredPosition = new Vector2(Snap(v.x, snapping), Snap(v.y, snapping)), endValue, duration, Vector2.LerpUnclamped, target);
        }
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(Snap(x, snapping), target.anchoredPosition.y), endValue, duration, Mathf.LerpUnclamped, target);
        }
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Snap(y, snapping)), endValue, duration, Mathf.LerpUnclamped, target);
        }
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.sizeDelta, v => target.sizeDelta = new Vector2(Snap(v.x, snapping), Snap(v.y, snapping)), endValue, duration, Vector2.LerpUnclamped, target);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped, target);
        }
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, Mathf.LerpUnclamped, target);
        }
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration, Mathf.LerpUnclamped, target);
        }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, Mathf.LerpUnclamped, target);
        }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, Mathf.LerpUnclamped, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped, target);
        }
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, Mathf.LerpUnclamped, target);
        }

        /// <summary>A shake of the scale around where it was, dying out by the end.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // The elasticity argument is ignored here. In DOTween it sets how far the punch swings
            // back past the start; in this stub, every punch is sin(t·π·vibrato)·(1−t) times punch
            // around the start scale.
            int swings = Math.Max(1, vibrato);
            return DOTween.Make(() => target.localScale, v => target.localScale = v, target.localScale, duration,
                (start, end, t) => start + punch * (Mathf.Sin(t * Mathf.PI * swings) * (1f - t)), target).SetEase(Ease.Linear);
        }

        /// <summary>Turns to the given angles: by the shortest way (Fast) or through every degree between (FastBeyond360).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make(() => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration,
                (start, end, t) => mode == RotateMode.FastBeyond360
                    ? Vector3.LerpUnclamped(start, end, t)
                    : new Vector3(Mathf.LerpUnclamped(start.x, start.x + Mathf.DeltaAngle(start.x, end.x), t),
                                  Mathf.LerpUnclamped(start.y, start.y + Mathf.DeltaAngle(start.y, end.y), t),
                                  Mathf.LerpUnclamped(start.z, start.z + Mathf.DeltaAngle(start.z, end.z), t)), target);
        }

        /// <summary>Kills the tweens started on this object; with complete, each jumps to its end first.</summary>
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
