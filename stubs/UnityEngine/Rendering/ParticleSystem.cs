// Part of the Unity engine stand-in: ParticleSystem: no particle is simulated or drawn; its settings
// (through its modules) and its play state are kept. Play and Stop reach the child systems as in Unity.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private float _duration = 5f;
        private float _startDelay;
        private bool _loop = true;
        private MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        private float _shapeRadius = 1f;
        private bool _emissionEnabled = true;
        private bool _playing;
        private bool _paused;

        public bool isPlaying
        {
            get { return _playing && !_paused; }
        }

        public bool isPaused
        {
            get { return _paused; }
        }

        public bool isStopped
        {
            get { return !_playing; }
        }

        public int particleCount
        {
            // Always 0 in this stub, since nothing is emitted; Unity gives the number of live
            // particles.
            get { return 0; }
        }

        public float startSize { get; set; } = 1f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = true;
                system._paused = false;
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = false;
                system._paused = false;
            }
        }

        /// <summary>
        /// Pauses only this system in this stub; Unity's Pause() with no argument also pauses the
        /// child systems, as Play() and Stop() do.
        /// </summary>
        public void Pause()
        {
            _paused = true;
        }

        /// <summary>No particles are ever emitted here, so there are none to clear.</summary>
        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get { return _system._duration; }
                set { _system._duration = value; }
            }

            public bool loop
            {
                get { return _system._loop; }
                set { _system._loop = value; }
            }

            public float startDelayMultiplier
            {
                get { return _system._startDelay; }
                set { _system._startDelay = value; }
            }

            public MinMaxGradient startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }
        }

        /// <summary>A particle colour: here only the single-colour form.</summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system)
            {
                _system = system;
            }

            public float radius
            {
                get { return _system._shapeRadius; }
                set { _system._shapeRadius = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }
}
