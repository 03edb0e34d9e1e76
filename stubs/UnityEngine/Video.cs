// Stand-in for the Unity engine: VideoPlayer and VideoClip as plain state. Nothing decodes or
// draws: a played video is playing until its clip's length has passed on unscaled game time, as a video
// plays on while timeScale is 0 (a URL video
// until the next frame), then it stops and raises loopPointReached. VideoPlayer is a Behaviour in
// Unity; here it is a MonoBehaviour so that the player loop gives it the frames that end playback.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoClip : Object
    {
        public double length { get; internal set; }

        /// <summary>A blank clip named for an asset the checkout doesn't hold: one second long.</summary>
        internal static VideoClip Blank(string name) { return new VideoClip { name = name, length = 1.0 }; }
    }

    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private bool _playing, _paused;
        private float _startTime, _pausedAt;
        private int _startFrame;

        [field: NonSerialized] public event EventHandler loopPointReached;

        public VideoSource source { get; set; }
        public string url { get; set; } = "";
        public VideoClip clip { get; set; }
        public Camera targetCamera { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool isPlaying { get { return _playing && !_paused; } }

        private double Length { get { return source == VideoSource.VideoClip && clip != null ? clip.length : 0.0; } }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void Prepare() { }

        public void Play()
        {
            if (_paused)
            {
                _startTime += Time.unscaledTime - _pausedAt;
                _paused = false;
                return;
            }
            if (_playing) return;
            _playing = true;
            _startTime = Time.unscaledTime;
            _startFrame = Time.frameCount;
        }

        public void Pause()
        {
            if (!_playing || _paused) return;
            _paused = true;
            _pausedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        private void Update()
        {
            if (!_playing || _paused || Time.frameCount <= _startFrame) return;
            if (Time.unscaledTime - _startTime < Length - 1e-5) return;
            _playing = false;
            loopPointReached?.Invoke(this);
        }
    }
}
