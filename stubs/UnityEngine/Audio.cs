// Stand-in for the Unity engine: audio. An AudioClip holds a real sample buffer (made on first
// use; a clip made for an asset the checkout doesn't hold is silent); an AudioSource plays nothing
// but is playing until its clip's length has passed on game time. The Microphone has one device
// that records what the host gives it to hear (HostInput.Hear), or silence.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        private float[] _data;
        private AudioClip _dataOwner;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }
        public bool preloadAudioData { get; private set; } = true;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0.");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0.");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }

        /// <summary>A silent clip named for an asset the checkout doesn't hold: one second, mono, 44.1 kHz.</summary>
        internal static AudioClip Silent(string name) { return Create(name, 44100, 1, 44100, false); }

        private float[] Data(bool write)
        {
            if (_data == null)
            {
                _data = new float[samples * channels];
                _dataOwner = this;
            }
            else if (write && !ReferenceEquals(_dataOwner, this))
            {
                _data = (float[])_data.Clone();
                _dataOwner = this;
            }
            return _data;
        }

        /// <summary>Copies samples from offsetSamples on, wrapping round the clip's end as Unity does.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            float[] own = Data(false);
            if (own.Length == 0) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = own[(start + i) % own.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            float[] own = Data(true);
            if (own.Length == 0) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) own[(start + i) % own.Length] = data[i];
            return true;
        }

        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private float _startTime, _pausedAt = -1f, _oneShotUntil;
        private bool _playing;

        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        private float Elapsed { get { return (_pausedAt >= 0f ? _pausedAt : Time.time) - _startTime; } }

        /// <summary>Playing from Play until the clip's length has passed (forever when looping), not while paused.</summary>
        public bool isPlaying
        {
            get
            {
                if (_pausedAt >= 0f) return false;
                if (Time.time < _oneShotUntil) return true;
                if (!_playing || _clip == null) return false;
                return loop || Elapsed < _clip.length;
            }
        }

        public float time
        {
            get
            {
                if (!_playing || _clip == null || _clip.length <= 0f) return 0f;
                float t = Elapsed;
                return loop ? t % _clip.length : Math.Min(t, _clip.length);
            }
            set
            {
                _startTime = (_pausedAt >= 0f ? _pausedAt : Time.time) - value;
            }
        }

        public void Play()
        {
            _playing = true;
            _pausedAt = -1f;
            _startTime = Time.time;
        }

        public void Stop()
        {
            _playing = false;
            _pausedAt = -1f;
            _oneShotUntil = 0f;
        }

        public void Pause()
        {
            if (_pausedAt < 0f) _pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (_pausedAt < 0f) return;
            _startTime += Time.time - _pausedAt;
            _oneShotUntil += Time.time - _pausedAt;
            _pausedAt = -1f;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            _oneShotUntil = Math.Max(_oneShotUntil, Time.time + clip.length);
        }
    }

    /// <summary>One device, "Microphone", that records what the host gives it to hear, or silence; its position advances with game time.</summary>
    public static class Microphone
    {
        private const string Device = "Microphone";
        private static AudioClip _clip;
        private static bool _loop;
        /// <summary>The game time the recording started at: the device records in the engine's time, as the game's countdowns run.</summary>
        private static float _start;
        /// <summary>What the device hears (HostInput.Hear); null: silence.</summary>
        internal static AudioClip heard;

        public static string[] devices { get { return new[] { Device }; } }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (lengthSec <= 0) throw new ArgumentException("Length of recording must be greater than zero seconds.");
            _clip = AudioClip.Create(Device, lengthSec * frequency, 1, frequency, false);
            if (heard != null)
            {
                // It hears the host's sound from its start (its first channel, at the asked rate), then silence.
                float[] sound = new float[heard.samples * heard.channels];
                heard.GetData(sound, 0);
                float[] data = new float[_clip.samples];
                for (int i = 0; i < data.Length; i++)
                {
                    long at = (long)i * heard.frequency / frequency;
                    if (at < heard.samples) data[i] = sound[at * heard.channels];
                }
                _clip.SetData(data, 0);
            }
            _loop = loop;
            // A device begins to capture a moment after it is started: here, with the next frame.
            _start = Time.unscaledTime + PlayerLoop.FrameStep;
            return _clip;
        }

        public static void End(string deviceName)
        {
            _clip = null;
        }

        public static bool IsRecording(string deviceName)
        {
            if (_clip == null) return false;
            if (!_loop && (Time.unscaledTime - _start) * _clip.frequency >= _clip.samples) End(deviceName);
            return _clip != null;
        }

        public static int GetPosition(string deviceName)
        {
            if (!IsRecording(deviceName)) return 0;
            long pos = Math.Max(0, (long)((Time.unscaledTime - _start) * _clip.frequency));
            return (int)(pos % _clip.samples);
        }
    }
}

namespace UnityEngine
{
    /// <summary>Reads a 16-bit PCM WAV into a clip; null for other data.</summary>
    internal static class Wav
    {
        internal static AudioClip Read(string name, byte[] b)
        {
            if (b.Length < 44 || b[0] != 'R' || b[1] != 'I' || b[2] != 'F' || b[3] != 'F' || b[8] != 'W' || b[9] != 'A' || b[10] != 'V' || b[11] != 'E') return null;
            int channels = 0, rate = 0, bits = 0;
            for (int pos = 12; pos + 8 <= b.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                int len = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt " && pos + 24 <= b.Length)
                {
                    if (BitConverter.ToInt16(b, pos + 8) != 1) return null;
                    channels = BitConverter.ToInt16(b, pos + 10);
                    rate = BitConverter.ToInt32(b, pos + 12);
                    bits = BitConverter.ToInt16(b, pos + 22);
                }
                else if (id == "data")
                {
                    if (bits != 16 || channels <= 0 || rate <= 0) return null;
                    len = Math.Min(len, b.Length - pos - 8);
                    float[] samples = new float[len / 2];
                    for (int i = 0; i < samples.Length; i++) samples[i] = BitConverter.ToInt16(b, pos + 8 + i * 2) / 32768f;
                    AudioClip clip = AudioClip.Create(name, samples.Length / channels, channels, rate, false);
                    clip.SetData(samples, 0);
                    return clip;
                }
                pos += 8 + len + (len & 1);
            }
            return null;
        }
    }
}
