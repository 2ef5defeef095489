// Stand-in for the Unity engine (not Unity's code): coroutines and what they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// WaitForFixedUpdate has no case in Coroutine.Ready, so a routine that yields it resumes in
    /// the next frame's pass after Update. Unity resumes it right after the physics step and its
    /// FixedUpdate calls.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float mUntil;
        public WaitForSecondsRealtime(float time) { mUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < mUntil; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return !mPredicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> mPredicate;
        public WaitWhile(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return mPredicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool mDone;
        public bool isDone { get { return mDone; } internal set { mDone = value; if (value) { progress = 1f; Completed(); } } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after isDone has turned true is never called here, because Completed
        /// runs once and clears the event. Unity calls such a late handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        private void Completed() { var c = completed; completed = null; c?.Invoke(this); }
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits on.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour mOwner;
        private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        private object mWait;
        private float mWaitUntil;
        private int mResumeFrame;

        internal readonly IEnumerator Routine;
        internal string MethodName;
        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            Routine = routine;
            MethodName = routine.GetType().Name.TrimStart('<').Split('>')[0];
            mStack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
            mOwner.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (mWait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount < mResumeFrame) return false;
            switch (mWait)
            {
                case WaitForSeconds _: return Time.time >= mWaitUntil;
                case Coroutine c: return c.Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void MoveNext()
        {
            while (!Done)
            {
                var top = mStack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    mStack.Pop();
                    if (mStack.Count == 0) { Stop(); return; }
                    continue;
                }
                var current = top.Current;
                mWait = current;
                mResumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds w) mWaitUntil = Time.time + w.Seconds;
                else if (current is IEnumerator nested && !(current is CustomYieldInstruction ci && !ci.keepWaiting))
                {
                    mStack.Push(nested);
                    mWait = null;
                    if (nested is CustomYieldInstruction) return;
                    continue;
                }
                return;
            }
        }
    }
}
