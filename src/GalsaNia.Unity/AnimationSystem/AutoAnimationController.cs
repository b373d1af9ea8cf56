using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Unity.AnimationSystem.Config;
using GalsaNia.Unity.AnimationSystem.Events;
using UnityEngine;

namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// Plays an object's animations in game time: in a visual state it plays that state's animations one
    /// after the other (chosen by the filter); an animation asked for is played once, after the one playing
    /// (or at once), and reports its end to its callback after its length; a new visual state is entered when
    /// the animations asked for are done (or at once). The <see cref="IAnimationPlayer"/> shows them; the
    /// <see cref="IAnimationResourceProvider"/> gives their clips (and so their lengths).
    /// </summary>
    public class AutoAnimationController : MonoBehaviour
    {
        private sealed class Playing
        {
            public AutoAnimationAnimConfig Config;
            public AnimationCompleteCallback Callback;
            public bool CrossFade;
            public bool StateAnimation;
            public bool Loading;
            public float Length;
            public float Elapsed;
            public int NextEvent;
        }

        public string defaultStateName = "default";

        /// <summary>The animations of this object (set up with the prefab).</summary>
        public List<AutoAnimationAnimConfig> Animations = new List<AutoAnimationAnimConfig>();

        private IAnimationPlayer _player;
        private IAnimationResourceProvider _resources;
        private IAutoAnimationFilter _filter = new AnimationFilter();
        private string _currentStateName;
        private string _pendingStateName;
        private AnimationCompleteCallback _pendingStateCallback;
        private Playing _current;
        private readonly Queue<Playing> _queue = new Queue<Playing>();
        private AutoAnimationController _master;

        /// <summary>Raised when this controller starts an animation (slaves follow it).</summary>
        public event Action<AutoAnimationController, AutoAnimationAnimConfig> AnimationStarted;

        /// <summary>True once Initialize handed the controller its player, clips and filter.</summary>
        public bool IsInitialized { get; private set; }

        public string CurrentStateName
        {
            get { return _currentStateName ?? defaultStateName; }
        }

        /// <summary>The animation playing (or loading), null if none.</summary>
        public AutoAnimationAnimConfig CurrentAnimation
        {
            get { return _current == null ? null : _current.Config; }
        }

        public AutoAnimationDebugInfo DebugInfo
        {
            get { return new AutoAnimationDebugInfo(this); }
        }

        public IEnumerable<string> StateNames
        {
            get
            {
                return new[] { defaultStateName, CurrentStateName }
                    .Concat(Animations.Select(a => a.State))
                    .Where(s => !string.IsNullOrEmpty(s))
                    .Distinct();
            }
        }

        public void Initialize(IAnimationPlayer player, IAnimationResourceProvider resources, IAutoAnimationFilter filter)
        {
            _player = player;
            _resources = resources;
            _filter = filter ?? new AnimationFilter();
            IsInitialized = true;
            if (_current == null)
            {
                PlayStateAnimation();
            }
        }

        public bool HasAnimation(string name)
        {
            return GetAnimationConfig(name) != null;
        }

        public bool HasAnimation(int id)
        {
            return GetAnimationConfigById(id) != null;
        }

        public AutoAnimationAnimConfig GetAnimationConfig(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return Animations.FirstOrDefault(a => a.Name == name);
        }

        public AutoAnimationAnimConfig GetAnimationConfigById(int id)
        {
            return Animations.FirstOrDefault(a => a.Id == id);
        }

        public AutoAnimationAnim GetAnimation(string name)
        {
            var config = GetAnimationConfig(name);
            if (config == null)
            {
                return null;
            }
            var clip = _resources != null && _resources.HasAnimation(config) ? _resources.GetAnimation(config) : null;
            return new AutoAnimationAnim(config, clip);
        }

        public IEnumerable<AutoAnimationAnimConfig> GetStateAnimations(string stateName)
        {
            return Animations.Where(a => a.State == stateName);
        }

        /// <summary>
        /// Plays the animation once, after the animations asked for before it unless immediately (which aborts
        /// them); callback is told Success after its length, Abort if it is cut off, Failed if there is none.
        /// </summary>
        public void PlayAnimation(string name, AnimationCompleteCallback callback, bool immediately = false, bool crossFade = false)
        {
            var config = GetAnimationConfig(name);
            if (config == null)
            {
                if (callback != null)
                {
                    callback(AnimationResult.Failed);
                }
                return;
            }
            var request = new Playing { Config = config, Callback = callback, CrossFade = crossFade };
            if (_current == null || _current.StateAnimation || immediately)
            {
                if (immediately)
                {
                    AbortRequested();
                }
                Start(request);
            }
            else
            {
                _queue.Enqueue(request);
            }
        }

        /// <summary>
        /// Enters the visual state once the animations asked for are done (at once if immediately, aborting
        /// them); callback is told Success when the state is entered, Abort if another state is asked first. A state
        /// waited for (a callback given) of which the object has no animation is played at once, the controller back
        /// in its default state (an animal's idle, whose end its stroll waits for: its animations are art, not here).
        /// </summary>
        public void SetVisualState(string stateName, AnimationCompleteCallback callback = null, bool immediately = false)
        {
            if (_pendingStateCallback != null)
            {
                var aborted = _pendingStateCallback;
                _pendingStateCallback = null;
                aborted(AnimationResult.Abort);
            }
            _pendingStateName = null;
            if (immediately)
            {
                AbortRequested();
            }
            if (_current == null || _current.StateAnimation)
            {
                EnterState(stateName, callback);
            }
            else
            {
                _pendingStateName = stateName;
                _pendingStateCallback = callback;
            }
        }

        /// <summary>Aborts the animations asked for and goes back to the visual state's animations.</summary>
        public void StopAnimation()
        {
            AbortRequested();
            if (_current == null)
            {
                Next();
            }
        }

        /// <summary>Plays this object's counterpart of every animation the master starts.</summary>
        public void StartListenForMasterAnimations(AutoAnimationController master)
        {
            StopListenForMasterAnimations();
            _master = master;
            if (_master != null)
            {
                _master.AnimationStarted += OnMasterAnimationStarted;
            }
        }

        public void StopListenForMasterAnimations()
        {
            if (_master != null)
            {
                _master.AnimationStarted -= OnMasterAnimationStarted;
                _master = null;
            }
        }

        private void OnMasterAnimationStarted(AutoAnimationController master, AutoAnimationAnimConfig masterAnimation)
        {
            var own = Animations.FirstOrDefault(a => a.Properties.GetProperty("MasterAnimation", 0) == masterAnimation.Id && masterAnimation.Id != 0)
                ?? GetAnimationConfig(masterAnimation.Name);
            if (own != null && !masterAnimation.Equals(_current == null ? null : _current.Config))
            {
                PlayAnimation(own.Name, null, true);
            }
        }

        private void Update()
        {
            var playing = _current;
            if (playing == null || playing.Loading)
            {
                return;
            }
            playing.Elapsed += Time.deltaTime;
            var events = playing.Config.Events;
            while (playing.NextEvent < events.Count && events[playing.NextEvent].Time <= playing.Elapsed && _current == playing)
            {
                RaiseEvent(playing.Config, events[playing.NextEvent++]);
            }
            if (_current == playing && playing.Elapsed >= playing.Length && (playing.Length > 0f || !playing.StateAnimation))
            {
                _current = null;
                if (_player != null)
                {
                    _player.Stop();
                }
                if (playing.Callback != null)
                {
                    playing.Callback(AnimationResult.Success);
                }
                if (_current == null)
                {
                    Next();
                }
            }
        }

        private void OnDestroy()
        {
            StopListenForMasterAnimations();
        }

        private void RaiseEvent(AutoAnimationAnimConfig animation, AnimationEventConfig config)
        {
            var provider = GetComponent<AnimationEventProvider>();
            if (provider != null)
            {
                provider.Raise(new AnimationEvent(this, animation, config));
            }
        }

        private void Next()
        {
            if (_queue.Count > 0)
            {
                Start(_queue.Dequeue());
                return;
            }
            if (_pendingStateName != null)
            {
                var stateName = _pendingStateName;
                var callback = _pendingStateCallback;
                _pendingStateName = null;
                _pendingStateCallback = null;
                EnterState(stateName, callback);
                return;
            }
            PlayStateAnimation();
        }

        private void EnterState(string stateName, AnimationCompleteCallback callback)
        {
            _currentStateName = callback != null && !GetStateAnimations(stateName).Any() ? null : stateName;
            _current = null;
            PlayStateAnimation();
            if (callback != null)
            {
                callback(AnimationResult.Success);
            }
        }

        private void PlayStateAnimation()
        {
            var candidates = GetStateAnimations(CurrentStateName).ToList();
            var config = candidates.Count == 0 ? null : _filter.FilterAnimations(this, candidates);
            if (config == null)
            {
                _current = null;
                if (_player != null)
                {
                    _player.Stop();
                }
                return;
            }
            Start(new Playing { Config = config, StateAnimation = true, CrossFade = true });
        }

        /// <summary>Aborts the animation asked for that plays and those waiting, each told Abort.</summary>
        private void AbortRequested()
        {
            var aborted = new List<Playing>();
            if (_current != null && !_current.StateAnimation)
            {
                aborted.Add(_current);
            }
            aborted.AddRange(_queue);
            _queue.Clear();
            if (_current != null && !_current.StateAnimation)
            {
                _current = null;
                if (_player != null)
                {
                    _player.Stop();
                }
            }
            foreach (var playing in aborted.Where(p => p.Callback != null))
            {
                playing.Callback(AnimationResult.Abort);
            }
        }

        private void Start(Playing playing)
        {
            _current = playing;
            if (_resources != null && !_resources.HasAnimation(playing.Config))
            {
                playing.Loading = true;
                _resources.LoadAnimationAsync(playing.Config, clip =>
                {
                    if (_current == playing && playing.Loading)
                    {
                        playing.Loading = false;
                        Show(playing, clip);
                    }
                });
                return;
            }
            Show(playing, _resources != null ? _resources.GetAnimation(playing.Config) : null);
        }

        private void Show(Playing playing, AnimationClip clip)
        {
            playing.Length = clip != null && clip.length > 0f ? clip.length : playing.Config.Length;
            playing.Elapsed = 0f;
            playing.NextEvent = 0;
            if (_player != null)
            {
                _player.Play(playing.Config, clip, playing.CrossFade);
            }
            var started = AnimationStarted;
            if (started != null)
            {
                started(this, playing.Config);
            }
        }
    }
}
