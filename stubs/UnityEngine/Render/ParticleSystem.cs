// Stand-in for UnityEngine.ParticleSystem: play state over time (playing for main.duration unless looping); no particles are simulated.
namespace UnityEngine
{
    public sealed partial class ParticleSystem : Component
    {
        private float _duration = 5f;
        private bool _loop = true;
        private bool _playOnAwake = true;
        private bool _started;
        private bool _playing;
        private float _startTime;

        /// Unity's main module: a handle whose setters change the system.
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }

            public float duration { get => _system._duration; set => _system._duration = value; }
            public bool loop { get => _system._loop; set => _system._loop = value; }
            public bool playOnAwake { get => _system._playOnAwake; set => _system._playOnAwake = value; }
        }

        /// A system that plays on awake counts as started when first looked at.
        public bool isPlaying
        {
            get
            {
                StartIfPlayOnAwake();
                if (!_playing) return false;
                if (!gameObject.activeInHierarchy) return false;
                if (!_loop && Time.time - _startTime >= _duration) _playing = false;
                return _playing;
            }
        }

        public void Play()
        {
            _started = true;
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop()
        {
            _started = true;
            _playing = false;
        }

        private void StartIfPlayOnAwake()
        {
            if (_started) return;
            _started = true;
            if (_playOnAwake) Play();
        }
    }
}
