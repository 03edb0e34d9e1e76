/*
 * Counts frames from the console's update callback and draws the rate from its GUI callback.
 */
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Counts the frames of each second and shows the rate in the console's GUI.
    /// </summary>
    public class FPSCounter
    {
        private float _fps;
        private int _frames;
        private float _lastTime;

        public FPSCounter(ULogConsole console)
        {
            _lastTime = Time.realtimeSinceStartup;
            console.onUpdateCallback += OnUpdate;
            console.onGUICallback += OnGUI;
        }

        private void OnUpdate()
        {
            _frames++;
            float now = Time.realtimeSinceStartup;
            // The rate averages at least one second of real time, unaffected by time scale. For
            // example, 61 frames in 1.02 s gives 59.8; until then 0.0 is shown.
            if (now - _lastTime >= 1f)
            {
                _fps = _frames / (now - _lastTime);
                _frames = 0;
                _lastTime = now;
            }
        }

        private void OnGUI()
        {
            GUI.Label(new Rect(10, 10, 300, 40), "FPS: " + _fps.ToString("f1"));
        }
    }
}
