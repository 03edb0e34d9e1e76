/*
 * Shows captured Unity log messages in an on-screen draggable window and offers a button that
 * deletes all PlayerPrefs. The instance is created lazily on first access to Instance; its
 * constructor creates the FPS and memory helpers, hooks Update, OnGUI and OnClientDestroy into
 * CoroutineManager's events, and subscribes HandleLog to Application.logMessageReceived. HandleLog
 * appends each message to entries, and ConsoleWindow redraws them on every GUI pass, coloured by
 * log type. A four-finger touch toggles whether anything is drawn, and Update and OnGUI forward to
 * optional callbacks that other code can set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// 调试控制器
    /// </summary>
    public class ULogConsole : ISingleton
    {
        static ULogConsole mInstance;        
        /// <summary>
        /// The private constructor runs before OnSingletonInit, so every hook is attached by the
        /// time the instance is first returned.
        /// </summary>
        public static ULogConsole Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ULogConsole();
                    mInstance.OnSingletonInit();
                }
                return mInstance;
            }
        }
        public void OnSingletonInit()
        {
        }

        /// <summary>
        /// Invoked from Update and OnGUI respectively; the GUI callback runs only while the console
        /// is shown.
        /// </summary>
        public Callback onUpdateCallback = null;
        public Callback onGUICallback = null;
        
        FPSCounter fpsCounter = null;
        MemoryDetector memoryDetector = null;

        private bool showGUI = true;
        
        /// <summary>
        /// One captured log entry, immutable once recorded.
        /// </summary>
        struct ConsoleMessage
        {
            public readonly string message;
            public readonly string stackTrace;
            public readonly LogType type;

            public ConsoleMessage(string message, string stackTrace, LogType type)
            {
                this.message = message;
                this.stackTrace = stackTrace;
                this.type = type;
            }
        }

        List<ConsoleMessage> entries = new List<ConsoleMessage>();
        Vector2 scrollPos;
        bool scrollToBottom = true;
        bool collapse;

        // Visual elements:
        const int margin = 20;
        /// <summary>
        /// Latch for the four-finger gesture: set when it toggles showGUI and cleared only when no
        /// finger touches, so a held gesture toggles once.
        /// </summary>
        bool mTouching = false;
        /// <summary>
        /// Starts on the right half of the screen, inset by margin; on a 1920x1080 screen that is x
        /// 980, y 20, width 920, height 1040.
        /// </summary>
        Rect windowRect = new Rect(margin + (Screen.width * 0.5f), margin, Screen.width * 0.5f - (margin * 2), Screen.height - (margin * 2));
        float _scaleSize = 1f;

        GUIContent clearLabel = new GUIContent("Clear", "Clear the contents of the console.");
        GUIContent collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");
        private GUIContent scrollToBottomLabel = new GUIContent("ScrollToBottom", "Scroll bar always at bottom");

        private ULogConsole()
        {

            fpsCounter = new FPSCounter(this);
            memoryDetector = new MemoryDetector(this);
            CoroutineManager.Instance.onUpdate += Update;
            CoroutineManager.Instance.onGUI += OnGUI;
            CoroutineManager.Instance.onDestroy += OnClientDestroy;            
            Application.logMessageReceived += HandleLog;

            // Ratio of screen width to the configured build width, used to scale font size, button
            // height and scrollbar thickness.
            _scaleSize = Screen.width / ConfigManager.Instance.BuildWidth;
        }

        /// <summary>
        /// OnClientDestroy detaches only the CoroutineManager events; the log subscription is
        /// removed here.
        /// </summary>
        ~ULogConsole()
        {
            Application.logMessageReceived -= HandleLog;
        }

        public void Log()
        {
            
        }
        void Update()
        {
            // A touch count of 1 to 3 leaves the latch unchanged.
            if(mTouching == false&&Input.touchCount == 4)
            {
                mTouching = true;
                showGUI = !showGUI;
            }
            else if(Input.touchCount == 0)
            {
                mTouching = false;
            }
            if (onUpdateCallback != null)
                onUpdateCallback();
        }


        void OnGUI()
        {
            
            if (!showGUI)
                return;

            if (onGUICallback != null)
                onGUICallback();

            float buttonW = Screen.width * 0.1f;
            float buttonH = Screen.height * 0.1f;
            float buttonX = Screen.width * 0.01f;
            float buttonY = (Screen.height - buttonH) * 0.99f;

            // Each click deletes every PlayerPrefs key, independent of the log window.
            if (GUI.Button(new Rect(buttonX, buttonY, buttonW ,buttonH), "清空数据"))
            {
                PlayerPrefs.DeleteAll();
            }

            // The fixed id keeps the window's identity across frames, and assigning the result
            // back keeps its dragged position.
            windowRect = GUILayout.Window(123456, windowRect, ConsoleWindow, "Console");
        }

        /// <summary>
        /// Detaches the three CoroutineManager handlers so the console stops updating and drawing
        /// when that manager is destroyed.
        /// </summary>
        void OnClientDestroy()
        {
            CoroutineManager.Instance.onUpdate -= Update;
            CoroutineManager.Instance.onGUI -= OnGUI;
            CoroutineManager.Instance.onDestroy -= OnClientDestroy;
        }

        /// <summary>
        /// Draws one frame of the window contents: log labels in a scroll view, then a row holding
        /// Clear and the two toggles.
        /// </summary>
        void ConsoleWindow(int windowID)
        {
            GUIStyle GUIStyle = new GUIStyle();
            GUIStyle.fontSize = (int)(40 * _scaleSize + 1);
            // These are the shared skin styles, so the widened scrollbars affect every scroll view
            // drawn until they are set back to 0, which means no fixed size, after EndScrollView.
            GUIStyle verticalScrollbar = GUI.skin.verticalScrollbar;
            GUIStyle verticalScrollbarThumb = GUI.skin.verticalScrollbarThumb;
            GUIStyle horizontalScrollbar = GUI.skin.horizontalScrollbar;
            GUIStyle horizontalScrollbarThumb = GUI.skin.horizontalScrollbarThumb;

            verticalScrollbar.fixedWidth = 60 * _scaleSize;
            verticalScrollbarThumb.fixedWidth = 60 * _scaleSize;
            horizontalScrollbar.fixedHeight = 60 * _scaleSize;
            horizontalScrollbarThumb.fixedHeight = 60 * _scaleSize;

            // Begin a scroll view. All rects are calculated automatically - 
            // it will use up any available screen space and make sure contents flow correctly.
            if (scrollToBottom)
            {
                // Passes a y offset of 100 per entry instead of scrollPos and discards the
                // returned position, so scrollPos keeps the last manual value.
                GUILayout.BeginScrollView(Vector2.up * entries.Count * 100);
            }
            else
            {
                scrollPos = GUILayout.BeginScrollView(scrollPos);
            }

            // Iterate through the recorded logs.
            for (int i = 0; i < entries.Count; i++)
            {
                // Collapse hides a message only when it equals the one directly before it; for A,
                // A, B, A the window shows A, B, A.
                var log = entries[i];

                // Combine identical messages if collapse option is chosen.
                if (collapse && i > 0 && log.message == entries[i - 1].message)
                    continue;
                
                switch (log.type)
                {
                    case LogType.Exception:
                    case LogType.Error:
                        GUIStyle.normal.textColor = Color.red;
                        break;
                    case LogType.Warning:
                        GUIStyle.normal.textColor = Color.yellow;
                        break;
                    default:
                        GUIStyle.normal.textColor = Color.white;
                        break;
                }
                // Insert the exception and its stack trace into the log information.
                if (log.type == LogType.Exception)
                {
                    // Only exceptions show their stack trace, joined to the message.
                    GUILayout.Label(log.message + " || " + log.stackTrace, GUIStyle);
                }
                else
                {
                    GUILayout.Label(log.message, GUIStyle);
                }
            }

            GUIStyle.normal.textColor = Color.white;
            // End the scroll view that we began above.
            GUILayout.EndScrollView();

            verticalScrollbar.fixedWidth = 0;
            verticalScrollbarThumb.fixedWidth = 0;
            horizontalScrollbar.fixedHeight = 0;
            horizontalScrollbarThumb.fixedHeight = 0;

            GUILayout.BeginHorizontal();

            // Put the button and the toggles on the same line.
            if (GUILayout.Button(clearLabel, GUIStyle, GUILayout.Height(40 * _scaleSize)))
                entries.Clear();
            // Toggle states are stored in fields, so a change applies from the next GUI pass.
            collapse = GUILayout.Toggle(collapse, collapseLabel, GUIStyle);
            scrollToBottom = GUILayout.Toggle(scrollToBottom, scrollToBottomLabel, GUIStyle);

            // Finished with this line
            GUILayout.EndHorizontal();

            // Allow the window to be dragged by its title bar.
            GUI.DragWindow(new Rect(0, 0, 10000, 200));
        }


        // Record logs from the log callback.
        void HandleLog(string message, string stackTrace, LogType type)
        {
            // Nothing removes entries except the Clear button.
            ConsoleMessage entry = new ConsoleMessage(message, stackTrace, type);
            entries.Add(entry);
        }
    }
}
