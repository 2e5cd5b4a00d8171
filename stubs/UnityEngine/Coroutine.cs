// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions, stepped by UnityHost's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingOn;
        float resumeAt;
        int resumeFrame;
        internal bool endOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Holds(IEnumerator routine) { return stack.Contains(routine); }

        bool Ready(bool endOfFramePhase)
        {
            if (endOfFrame) return endOfFramePhase;
            if (endOfFramePhase) return false;
            if (Time.frameCount < resumeFrame) return false;
            switch (waitingOn)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= resumeAt;
                case WaitForSecondsRealtime w: return Time.realtimeSinceStartup >= resumeAt;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine co: return co.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        // Runs the routine until its next wait. Returns false once it has ended.
        internal void Step(bool endOfFramePhase = false)
        {
            if (done) return;
            if (waitingOn != null || endOfFrame || resumeFrame > 0)
            {
                if (!Ready(endOfFramePhase)) return;
            }
            waitingOn = null; endOfFrame = false; resumeFrame = 0;
            while (!done)
            {
                if (owner == null || !owner.gameObject.activeInHierarchy) { Finish(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                more = top.MoveNext();
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                switch (y)
                {
                    case null:
                        resumeFrame = Time.frameCount + 1; return;
                    case WaitForEndOfFrame _:
                        endOfFrame = true; return;
                    case WaitForSeconds w:
                        waitingOn = w; resumeAt = Time.time + w.seconds; resumeFrame = Time.frameCount + 1; return;
                    case WaitForSecondsRealtime w:
                        waitingOn = w; resumeAt = Time.realtimeSinceStartup + w.waitTime; resumeFrame = Time.frameCount + 1; return;
                    case CustomYieldInstruction c:
                        if (!c.keepWaiting) continue;
                        waitingOn = c; return;
                    case Coroutine co:
                        if (co.done) continue;
                        waitingOn = co; return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        waitingOn = op; return;
                    default:
                        resumeFrame = Time.frameCount + 1; return;
                }
            }
        }

        void Finish()
        {
            done = true;
            owner?.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal float waitTime;
        float until = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                return Time.realtimeSinceStartup < until;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressValue;
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : progressValue; } }
        /// <summary>
        /// Only a stored flag here: Complete ignores it. In Unity, setting it to false on a scene
        /// load holds isDone false and progress at 0.9 until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete()
        {
            if (done) return;
            done = true; progressValue = 1f;
        }
    }
}
