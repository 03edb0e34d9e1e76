// Stands in for IngameDebugConsole's DebugLogManager: the in-game console's component. It draws no
// console; it keeps the log messages received while it is enabled, for GetAllLogs.
using System.Text;
using UnityEngine;

namespace IngameDebugConsole
{
    public class DebugLogManager : MonoBehaviour
    {
        private readonly StringBuilder _logs = new StringBuilder();

        private void OnEnable()
        {
            Application.logMessageReceived += ReceivedLog;
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= ReceivedLog;
        }

        private void ReceivedLog(string logString, string stackTrace, LogType logType)
        {
            _logs.Append(logType).Append(": ").Append(logString).Append('\n').Append(stackTrace).Append('\n');
        }

        /// <summary>Every message kept so far, each with its type and stack trace.</summary>
        public string GetAllLogs()
        {
            return _logs.ToString();
        }
    }
}
