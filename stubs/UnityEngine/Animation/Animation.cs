// Part of the Unity engine stand-in: the legacy Animation component and AnimationClip: nothing moves,
// but clips, the playing clip and its play time (in game time) are kept; a clip keeps its events.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        public float length { get; set; }

        public WrapMode wrapMode { get; set; }

        public bool legacy { get; set; }

        public AnimationEvent[] events
        {
            get { return _events.ToArray(); }
            set
            {
                _events.Clear();
                _events.AddRange(value);
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where sampling a clip at a time sets the
        /// animated properties of the given object to their values at that time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    /// <summary>A clip's event: at its time, the method named is called on the scripts of the object playing it.</summary>
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }

        public float time { get; set; }
    }

    public sealed class AnimationState
    {
        private readonly Animation _owner;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            _owner = owner;
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; private set; }

        public string name { get; set; }

        public float speed { get; set; } = 1f;

        public float weight { get; set; } = 1f;

        public bool enabled { get; set; }

        public WrapMode wrapMode { get; set; }

        public float length
        {
            get { return clip == null ? 0f : clip.length; }
        }

        /// <summary>Seconds since Play, at this state's speed.</summary>
        public float time
        {
            // Play time is computed from game time rather than advanced frame by frame, so
            // changing speed also rescales the time already played. For example, 2 s after Play at
            // speed 1, setting speed to 2 makes time read 4 at once, whereas Unity would still
            // read 2.
            get { return enabled ? (Time.time - StartedAt) * speed : 0f; }
            set { StartedAt = Time.time - (speed == 0f ? 0f : value / speed); }
        }

        public float normalizedTime
        {
            get { return length == 0f ? 0f : time / length; }
            set { time = value * length; }
        }

        internal float StartedAt { get; set; }

        internal bool Finished
        {
            get
            {
                WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : (clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : _owner.wrapMode);
                return mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever && time >= length;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> _states = new List<AnimationState>();

        public AnimationClip clip { get; set; }

        public WrapMode wrapMode { get; set; }

        public AnimatorCullingMode cullingMode { get; set; }

        public bool isPlaying
        {
            get { return _states.Any(s => s.enabled && !s.Finished); }
        }

        public AnimationState this[string name]
        {
            get { return State(name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            _states.Add(new AnimationState(this, clip, newName));
        }

        public void RemoveClip(string clipName)
        {
            _states.RemoveAll(s => s.name == clipName);
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = State(animation);
            if (state == null && clip != null && clip.name == animation)
            {
                AddClip(clip, animation);
                state = State(animation);
            }
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in _states)
            {
                other.enabled = false;
            }
            state.enabled = true;
            state.StartedAt = Time.time;
            return true;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = State(name);
            return state != null && state.enabled && !state.Finished;
        }

        public void Stop()
        {
            foreach (AnimationState state in _states)
            {
                state.enabled = false;
            }
        }

        public void Stop(string name)
        {
            AnimationState state = State(name);
            if (state != null)
            {
                state.enabled = false;
            }
        }

        /// <summary>
        /// Empty in this stub: Unity applies the current states to the animated objects here, but
        /// nothing is animated in this stub.
        /// </summary>
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return _states.ToList().GetEnumerator();
        }

        private AnimationState State(string name)
        {
            return _states.FirstOrDefault(s => s.name == name);
        }
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }
}
