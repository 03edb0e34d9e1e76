using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Shows the managed memory in use in the console's GUI.
    /// </summary>
    public class MemoryDetector
    {
        public MemoryDetector(ULogConsole console)
        {
            console.onGUICallback += OnGUI;
        }

        private void OnGUI()
        {
            float megaBytes = System.GC.GetTotalMemory(false) / (1024f * 1024f);
            GUI.Label(new Rect(10, 50, 300, 40), "Memory: " + megaBytes.ToString("f1") + "MB");
        }
    }
}
