// Stand-in for the Unity engine: Input. No key, touch or mouse button is down unless the host
// feeds one through HostInput (not Unity API): a fed key or click goes down in the next frame and
// up in the frame after.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly Dictionary<KeyCode, int> keyDownFrame = new Dictionary<KeyCode, int>();
        internal static readonly Dictionary<int, int> buttonDownFrame = new Dictionary<int, int>();

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return 0; } }

        private static bool Down(int frame) { return frame == Time.frameCount; }
        private static bool Up(int frame) { return frame + 1 == Time.frameCount; }

        public static bool GetKeyDown(KeyCode key) { return keyDownFrame.TryGetValue(key, out int f) && Down(f); }
        public static bool GetMouseButtonDown(int button) { return buttonDownFrame.TryGetValue(button, out int f) && Down(f); }
        public static bool GetMouseButton(int button) { return buttonDownFrame.TryGetValue(button, out int f) && Down(f); }
        public static bool GetMouseButtonUp(int button) { return buttonDownFrame.TryGetValue(button, out int f) && Up(f); }

        /// <summary>There are no touches: Unity throws for an index past the touch count.</summary>
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
    }

    /// <summary>The host's feed of input into the engine stand-in (not Unity API; for tests and the player).</summary>
    public static class HostInput
    {
        /// <summary>The key goes down in the next frame and is up again in the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            int frame = Time.frameCount + 1;
            if (Input.keyDownFrame.TryGetValue(key, out int old) && old + 2 > frame) frame = old + 2;
            Input.keyDownFrame[key] = frame;
        }

        /// <summary>The pointer moves to the point; the button goes down there next frame and up in the one after.</summary>
        public static void Click(Vector2 screenPosition, int button = 0)
        {
            Input.mousePosition = new Vector3(screenPosition.x, screenPosition.y, 0f);
            int frame = Time.frameCount + 1;
            if (Input.buttonDownFrame.TryGetValue(button, out int old) && old + 2 > frame) frame = old + 2;
            Input.buttonDownFrame[button] = frame;
        }

        public static Vector3 mousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }

        /// <summary>Releases everything (between tests).</summary>
        public static void Clear()
        {
            Input.keyDownFrame.Clear();
            Input.buttonDownFrame.Clear();
            Input.mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        N = 110,
        Q = 113,
        R = 114,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        JoystickButton0 = 330,
    }
}
