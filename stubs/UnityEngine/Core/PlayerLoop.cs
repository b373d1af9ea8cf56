// Part of the Unity engine stand-in: the player loop, which drives every script.
//
// Entry for the host (stubs/UnityPlayer) and tests:
//   PlayerLoop.Step()              runs one frame;
//   PlayerLoop.Run(n)              runs n frames (stops early once Application.Quit() was called);
//   PlayerLoop.RunUntilQuit(max)   runs frames until Application.Quit() was called (or max frames),
//                                  then Shutdown(): OnApplicationQuit to every script, PlayerPrefs saved;
//   PlayerLoop.QuitRequested       set by Application.Quit();
//   PlayerLoop.FrameDeltaTime      the game time a frame lasts (default 1/30 s; Time.deltaTime is it times timeScale);
//   PlayerLoop.Reset()             destroys every object and clears all queues, the clock, the quit flag and Application's
//                                  handlers (for tests).
// The host may also set Application.version, Application.platform, Application.persistentDataPath,
// Resources.Root and Screen.width/height before the first frame.
// One frame: start pending scripts (Start), Update, due invokes, work posted from other threads (HTTP
// answers, await continuations), coroutines, LateUpdate, the GUI pass (OnGUI), end-of-frame coroutines, pending Destroy,
// PlayerPrefs written if changed, then the clock advances (Time.time, Time.frameCount).
// An exception thrown by a callback, an invoke or a coroutine is logged (LogType.Exception) and the frame goes on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private sealed class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        private sealed class PendingDestroy
        {
            public Object Target;
            public float Due;
        }

        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        private static readonly List<PendingDestroy> Destroys = new List<PendingDestroy>();
        private static readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
        private static readonly LoopSynchronizationContext Context = new LoopSynchronizationContext();

        private static int _steppingThreadId;

        /// <summary>False on a thread other than the one running a frame at this moment.</summary>
        internal static bool OnLoopThread
        {
            get { return _steppingThreadId == 0 || _steppingThreadId == Environment.CurrentManagedThreadId; }
        }

        /// <summary>The game time one frame lasts, before Time.timeScale (settable by the host).</summary>
        public static float FrameDeltaTime { get; set; } = 1f / 30f;

        /// <summary>True while the end-of-frame coroutines run.</summary>
        internal static bool InEndOfFrame { get; private set; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        /// <summary>Steps until Application.Quit() (or maxFrames); then OnApplicationQuit and PlayerPrefs are saved.
        /// Returns the number of frames run.</summary>
        public static int RunUntilQuit(int maxFrames = int.MaxValue)
        {
            int frames = 0;
            while (!QuitRequested && frames < maxFrames)
            {
                Step();
                frames++;
            }
            if (QuitRequested)
            {
                Shutdown();
            }
            return frames;
        }

        /// <summary>Sends OnApplicationQuit to every script and writes PlayerPrefs.</summary>
        public static void Shutdown()
        {
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (Object.IsAlive(behaviour))
                {
                    Callbacks.Call(behaviour, "OnApplicationQuit");
                }
            }
            Application.RaiseQuitting();
            PlayerPrefs.Save();
        }

        public static void Step()
        {
            _steppingThreadId = Environment.CurrentManagedThreadId;
            try
            {
                RunFrame();
            }
            finally
            {
                _steppingThreadId = 0;
            }
        }

        private static void RunFrame()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(Context);
            }
            Time.BeginFrame(FrameDeltaTime);
            int frame = Time.frameCount;

            StartPending();
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (behaviour._started && behaviour.isActiveAndEnabled)
                {
                    Callbacks.Call(behaviour, "Update");
                }
            }
            RunInvokes();
            RunPosted();
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (coroutine.Ready(frame, Time.time))
                {
                    coroutine.Advance();
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (behaviour._started && behaviour.isActiveAndEnabled)
                {
                    Callbacks.Call(behaviour, "LateUpdate");
                }
            }
            // the GUI pass
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (behaviour._started && behaviour.isActiveAndEnabled)
                {
                    Callbacks.Call(behaviour, "OnGUI");
                }
            }
            InEndOfFrame = true;
            try
            {
                foreach (Coroutine coroutine in Coroutines.ToArray())
                {
                    if (coroutine.ReadyAtEndOfFrame(frame))
                    {
                        coroutine.Advance();
                    }
                }
            }
            finally
            {
                InEndOfFrame = false;
            }
            Coroutines.RemoveAll(c => c.Done);
            RunDestroys();
            Callbacks.Guard(PlayerPrefs.SaveIfChanged, null);
            Time.EndFrame();
        }

        private static void StartPending()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour behaviour in Behaviours.ToArray())
                {
                    if (!behaviour._started && behaviour.isActiveAndEnabled)
                    {
                        behaviour._started = true;
                        any = true;
                        Callbacks.Call(behaviour, "Start");
                    }
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke invoke in Invokes.ToArray())
            {
                if (!Object.IsAlive(invoke.Owner))
                {
                    Invokes.Remove(invoke);
                    continue;
                }
                if (Time.time < invoke.Due || !Invokes.Contains(invoke))
                {
                    continue;
                }
                if (invoke.Repeat > 0f)
                {
                    invoke.Due += invoke.Repeat;
                }
                else
                {
                    Invokes.Remove(invoke);
                }
                MethodInfo method = Callbacks.Find(invoke.Owner.GetType(), invoke.Method, 0);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + invoke.Owner.GetType().Name + "." + invoke.Method + " couldn't be called.");
                    Invokes.Remove(invoke);
                    continue;
                }
                Callbacks.Run(invoke.Owner, method, null);
            }
        }

        private static void RunPosted()
        {
            int count = Posted.Count;
            for (int i = 0; i < count && Posted.TryDequeue(out Action action); i++)
            {
                Callbacks.Guard(action, null);
            }
        }

        private static void RunDestroys()
        {
            while (true)
            {
                PendingDestroy[] due = Destroys.Where(d => d.Due <= Time.time).ToArray();
                if (due.Length == 0)
                {
                    return;
                }
                foreach (PendingDestroy d in due)
                {
                    Destroys.Remove(d);
                    if (Object.IsAlive(d.Target))
                    {
                        Callbacks.Guard(d.Target.DestroyNow, d.Target);
                    }
                }
            }
        }

        /// <summary>Destroys every object, clears all queues, the clock and the quit flag.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Callbacks.Guard(go.DestroyNow, go);
                }
            }
            GameObject.All.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Destroys.Clear();
            while (Posted.TryDequeue(out _))
            {
            }
            QuitRequested = false;
            GUIInput.Reset();
            Application.ResetHandlers();
            Time.ResetClock();
        }

        /// <summary>Runs an action on the loop's thread during the next frame (safe from any thread).</summary>
        internal static void Post(Action action)
        {
            Posted.Enqueue(action);
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            Behaviours.Add(behaviour);
        }

        internal static void Unregister(MonoBehaviour behaviour)
        {
            Behaviours.RemoveAll(b => ReferenceEquals(b, behaviour));
        }

        internal static IEnumerable<MonoBehaviour> AllBehaviours
        {
            get { return Behaviours.ToArray(); }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            Destroys.Add(new PendingDestroy { Target = target, Due = Time.time + Math.Max(0f, delay) });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            Coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in Coroutines.Where(c => c.Owner == (object)owner && match(c)).ToArray())
            {
                c.Stop();
                Coroutines.Remove(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            StopCoroutine(owner, c => methodName == null || c.MethodName == methodName);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            Invokes.Add(new PendingInvoke { Owner = owner, Method = method, Due = Time.time + delay, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            Invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return Invokes.Any(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        /// <summary>Runs await continuations on the loop's thread, as Unity's own context does.</summary>
        private sealed class LoopSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                PlayerLoop.Post(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
