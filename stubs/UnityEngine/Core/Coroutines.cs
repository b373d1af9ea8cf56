// Part of the Unity engine stand-in: coroutines and what they can wait for (yield instructions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private int _resumeFrame;
        private float _resumeTime;
        private bool _endOfFrame;
        private Coroutine _waitingFor;
        private AsyncOperation _operation;
        private bool _running;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            Owner = owner;
            Root = root;
            MethodName = methodName;
            _stack.Push(root);
        }

        internal bool Done { get; private set; }

        internal bool WaitsForEndOfFrame
        {
            get { return _endOfFrame; }
        }

        internal void Stop()
        {
            Done = true;
        }

        /// <summary>May it go on in the coroutine pass of this frame?</summary>
        internal bool Ready(int frame, float time)
        {
            if (Done || _running || _endOfFrame)
            {
                return false;
            }
            if (_waitingFor != null)
            {
                return _waitingFor.Done;
            }
            if (_operation != null)
            {
                return _operation.isDone;
            }
            return frame >= _resumeFrame && time >= _resumeTime;
        }

        /// <summary>Runs the coroutine until its next yield (or its end).</summary>
        internal void Advance()
        {
            _endOfFrame = false;
            _waitingFor = null;
            _operation = null;
            _running = true;
            try
            {
                AdvanceStack();
            }
            finally
            {
                _running = false;
            }
        }

        private void AdvanceStack()
        {
            while (!Done)
            {
                if (_stack.Count == 0)
                {
                    Done = true;
                    return;
                }
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, Owner);
                    Done = true;
                    return;
                }
                if (Done)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                Wait(yielded);
                return;
            }
        }

        private void Wait(object yielded)
        {
            int frame = Time.frameCount;
            _resumeFrame = frame + 1;
            _resumeTime = 0f;
            switch (yielded)
            {
                case WaitForSeconds seconds:
                    _resumeTime = Time.time + seconds.Seconds;
                    break;
                case WaitForEndOfFrame _:
                    _endOfFrame = true;
                    _resumeFrame = PlayerLoop.InEndOfFrame ? frame + 1 : frame;
                    break;
                case Coroutine other:
                    _waitingFor = other;
                    break;
                case AsyncOperation operation:
                    _operation = operation;
                    break;
            }
        }

        /// <summary>End-of-frame pass: may a WaitForEndOfFrame go on now?</summary>
        internal bool ReadyAtEndOfFrame(int frame)
        {
            return !Done && !_running && _endOfFrame && frame >= _resumeFrame;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Wait has no case for this instruction, so yielding it resumes the coroutine on the next
    /// frame, as a null yield does; Unity resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A yield instruction of the script's own: waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < _until; }
        }
    }
    /// <summary>Something that finishes later (a download, a load); coroutines can wait for it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private volatile bool _isDone;
        private Action<AsyncOperation> _completed;

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress
        {
            // Only 0 or 1 here, flipping when Complete's posted action runs; Unity reports values
            // in between while the operation runs.
            get { return _isDone ? 1f : 0f; }
        }

        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (_isDone)
                {
                    value(this);
                }
                else
                {
                    _completed += value;
                }
            }
            remove { _completed -= value; }
        }

        /// <summary>Marks it done and raises completed (on the player loop's thread).</summary>
        internal void Complete()
        {
            PlayerLoop.Post(() =>
            {
                _isDone = true;
                _completed?.Invoke(this);
            });
        }
    }
}
