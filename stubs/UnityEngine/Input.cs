// Stand-in for the Unity engine: Input. No key, touch or mouse button is down unless the host
// feeds one through HostInput (not Unity API): a fed key or click goes down in the next frame and
// up in the frame after. A fed finger (one touch) goes down in the next frame, moves and lifts as
// fed, and drives mouse button 0 and the mouse position as Unity's touch-to-mouse emulation does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly Dictionary<KeyCode, int> keyDownFrame = new Dictionary<KeyCode, int>();
        internal static readonly Dictionary<int, int> buttonDownFrame = new Dictionary<int, int>();

        /// <summary>The fed finger: the frames it goes down, last moved and lifts in (none: -1, held: MaxValue), and where it is.</summary>
        internal static int touchDownFrame = -1, touchMoveFrame = -1, touchUpFrame = int.MaxValue;
        internal static Vector2 touchPosition;

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return Touching ? 1 : 0; } }

        private static bool Down(int frame) { return frame == Time.frameCount; }
        private static bool Up(int frame) { return frame + 1 == Time.frameCount; }

        /// <summary>The finger is on the screen this frame, the frame it lifts in included.</summary>
        private static bool Touching { get { return touchDownFrame >= 0 && touchDownFrame <= Time.frameCount && Time.frameCount <= touchUpFrame; } }

        public static bool GetKeyDown(KeyCode key) { return keyDownFrame.TryGetValue(key, out int f) && Down(f); }
        public static bool GetMouseButtonDown(int button) { return buttonDownFrame.TryGetValue(button, out int f) && Down(f) || button == 0 && Touching && Down(touchDownFrame); }
        public static bool GetMouseButton(int button) { return buttonDownFrame.TryGetValue(button, out int f) && Down(f) || button == 0 && Touching && !Down(touchUpFrame); }
        public static bool GetMouseButtonUp(int button) { return buttonDownFrame.TryGetValue(button, out int f) && Up(f) || button == 0 && Touching && Down(touchUpFrame); }

        /// <summary>The fed finger; Unity throws for an index past the touch count.</summary>
        public static Touch GetTouch(int index)
        {
            if (index != 0 || !Touching) throw new ArgumentException("Index out of bounds.");
            TouchPhase phase = Down(touchDownFrame) ? TouchPhase.Began : Down(touchUpFrame) ? TouchPhase.Ended : Down(touchMoveFrame) ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { position = touchPosition, phase = phase };
        }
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

        /// <summary>A finger goes down at the point next frame (after a lift not yet seen) and stays until lifted.</summary>
        public static void TouchDown(Vector2 screenPosition)
        {
            int frame = Time.frameCount + 1;
            if (Input.touchUpFrame != int.MaxValue && Input.touchUpFrame + 1 > frame) frame = Input.touchUpFrame + 1;
            Input.touchDownFrame = frame;
            Input.touchUpFrame = int.MaxValue;
            TouchMove(screenPosition);
        }

        /// <summary>The finger (and the pointer) moves to the point; the next frame reports it moved.</summary>
        public static void TouchMove(Vector2 screenPosition)
        {
            Input.touchPosition = screenPosition;
            Input.touchMoveFrame = Time.frameCount + 1;
            Input.mousePosition = new Vector3(screenPosition.x, screenPosition.y, 0f);
        }

        /// <summary>The finger lifts in the next frame (at the earliest the one after it went down) and is gone after.</summary>
        public static void TouchUp()
        {
            Input.touchUpFrame = Math.Max(Time.frameCount + 1, Input.touchDownFrame + 1);
        }

        public static Vector3 mousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }

        /// <summary>The microphone hears the sound of a 16-bit PCM WAV file at each recording's start (null: silence).</summary>
        public static void Hear(byte[] wav)
        {
            Microphone.heard = wav == null ? null : Wav.Read("heard", wav);
        }

        /// <summary>Releases everything (between tests).</summary>
        public static void Clear()
        {
            Microphone.heard = null;
            Input.keyDownFrame.Clear();
            Input.buttonDownFrame.Clear();
            Input.touchDownFrame = Input.touchMoveFrame = -1;
            Input.touchUpFrame = int.MaxValue;
            Input.mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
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
