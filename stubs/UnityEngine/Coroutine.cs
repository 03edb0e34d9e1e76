// Stand-in for the Unity engine: coroutines and their yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Fixed, Update, EndOfFrame }
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal string methodName;
        internal bool done;
        private object _wait;
        private int _frame;
        private bool _inFrame;
        private float _until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Wait(object instruction, int frame, bool inFrame)
        {
            _wait = instruction;
            _frame = frame;
            _inFrame = inFrame;
            if (instruction is WaitForSeconds w) _until = Time.time + w.seconds;
        }

        /// <summary>Whether the wait is over in this phase of this frame.</summary>
        internal bool Ready(int frame, Phase phase)
        {
            switch (_wait)
            {
                case WaitForFixedUpdate _:
                    return phase == Phase.Fixed && frame > _frame;
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame && (frame > _frame || _inFrame);
                case WaitForSeconds _:
                    return phase == Phase.Update && frame > _frame && Time.time >= _until - 1e-5f;
                case CustomYieldInstruction custom:
                    return phase == Phase.Update && frame > _frame && !custom.keepWaiting;
                case Coroutine other:
                    return phase == Phase.Update && other.done;
                case AsyncOperation op:
                    return phase == Phase.Update && op.isDone;
                default:
                    return phase == Phase.Update && frame > _frame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps from 0 straight to 1 here, whereas Unity reports values in between while
        /// the operation runs.
        /// </summary>
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Complete has already run is never called here, whereas Unity calls
        /// a handler at once if it is added after the operation has finished.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
