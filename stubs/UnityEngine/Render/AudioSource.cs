// Stand-in for UnityEngine.AudioSource: play state over Time.time (a clip plays for its length unless looping) and a log of what played, each start printed as "[sound] clip volume"; no sound is made.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        /// One entry of a source's play log.
        public struct Played
        {
            public AudioClip clip;
            /// The source volume times the one-shot scale.
            public float volume;
            public bool oneShot;
            public float time;
        }

        // The log lives outside the component, so a clone starts with its own empty log.
        private static readonly ConditionalWeakTable<AudioSource, List<Played>> Logs =
            new ConditionalWeakTable<AudioSource, List<Played>>();

        private AudioClip _clip;
        private float _volume = 1f;
        private float _pitch = 1f;
        private bool _loop;
        private bool _mute;
        private bool _playing;
        private bool _paused;
        private float _startTime;
        private float _pausedAt;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get => _pitch; set => _pitch = value; }
        public bool loop { get => _loop; set => _loop = value; }
        public bool mute { get => _mute; set => _mute = value; }

        /// Stand-in only: everything this source played, oldest first.
        public List<Played> playLog => Logs.GetValue(this, _ => new List<Played>());

        /// Stand-in only: the clip of the last Play or PlayOneShot, or null.
        public AudioClip lastPlayed => playLog.Count > 0 ? playLog[playLog.Count - 1].clip : null;

        /// True from Play until the clip's length (at this pitch) has passed, unless looping,
        /// paused, stopped, or the source is disabled or inactive.
        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused) return false;
                if (!enabled || !gameObject.activeInHierarchy) { _playing = false; return false; }
                if (_clip == null) { _playing = false; return false; }
                if (!_loop && Time.time - _startTime >= PlayLength) { _playing = false; return false; }
                return true;
            }
        }

        /// Seconds of playback from the start of the clip.
        public float time
        {
            get
            {
                if (!_playing || _clip == null) return 0f;
                float elapsed = ((_paused ? _pausedAt : Time.time) - _startTime) * System.Math.Abs(_pitch);
                return _loop && _clip.length > 0f ? elapsed % _clip.length : Mathf.Min(elapsed, _clip.length);
            }
        }

        private float PlayLength => _clip.length / System.Math.Max(System.Math.Abs(_pitch), 1E-06f);

        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _playing = _clip != null;
            _paused = false;
            _startTime = Time.time;
            if (_clip != null) Log(new Played { clip = _clip, volume = _volume, oneShot = false, time = Time.time });
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (!_playing || _paused) return;
            _paused = true;
            _pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            _startTime += Time.time - _pausedAt;
        }

        /// Plays a clip over whatever is playing; it does not change clip or isPlaying.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            Log(new Played { clip = clip, volume = _volume * volumeScale, oneShot = true, time = Time.time });
        }

        private void Log(Played played)
        {
            playLog.Add(played);
            Debug.Log($"[sound] {played.clip.name} {played.volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)}");
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
    }
}
