// Stand-in for UnityEngine.AudioClip: a named clip with a length (no samples are kept).
namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        private int _samples;
        private int _channels;
        private int _frequency;

        private AudioClip() { }

        /// A clip of lengthSamples samples per channel at frequency Hz; length = lengthSamples / frequency.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _samples = lengthSamples, _channels = channels, _frequency = frequency };
        }

        public float length => _frequency > 0 ? (float)_samples / _frequency : 0f;
        public int samples => _samples;
        public int channels => _channels;
        public int frequency => _frequency;
    }
}
