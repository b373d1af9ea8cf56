/*
 * Captures every log message Unity reports after the mode is constructed and shows them in the
 * scroll view, filtered by type. LogMessage holds one log's text, stack trace and type. HandleLog
 * queues one LogMessage per message in arrival order. Toggle buttons in the static area switch
 * each type's visibility and the stack-trace lines, and each shown message is tinted by its type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Code.Scripts.DebugView.DebugModes
{
    internal class LogMessage
    {
        public LogMessage(string log, string stackTrace, LogType type)
        {
            Log = log;
            StackTrace = stackTrace;
            LogType = type;
        }

        public string Log { get; private set; }
        public string StackTrace { get; private set; }
        public LogType LogType { get; private set; }
    }

    public class ConsoleDebugMode : AbstractDebugMode
    {
        /// <summary>
        /// Holds the messages in arrival order; the drawing loop reads them without removing any.
        /// </summary>
        private Queue<LogMessage> _messages = new Queue<LogMessage>();

        /// <summary>
        /// All filters start false, so no message is shown until a type is toggled on.
        /// </summary>
        private bool _showExceptions;
        private bool _showWarnings;
        private bool _showLogs;
        private bool _showStackTrace;
        private Vector2 _scrollPos;


        public ConsoleDebugMode() : base()
        {
            // Subscribing in the constructor means messages logged before the mode exists are
            // never seen.
            Application.logMessageReceived += HandleLog;
        }

        public override string Description
        {
            get
            {
                return "See all console logs and filter for specific messages.";
            }
        }

        public override string Name
        {
            get
            {
                return "Console";
            }
        }

        public override int Priority
        {
            get
            {
                return 0;
            }
        }

        private void HandleLog(string log, string stackTrace, LogType type)
        {
            _messages.Enqueue(new LogMessage(log, stackTrace, type));
        }        

        public override void PrintStaticContent()
        {
            if (GUILayout.Button("Toggle Exceptions", DebugView.BUTTON_STYLE))
            {
                _showExceptions = !_showExceptions;
            }

            if (GUILayout.Button("Toggle Warnings", DebugView.BUTTON_STYLE))
            {
                _showWarnings = !_showWarnings;
            }

            if (GUILayout.Button("Toggle Logs", DebugView.BUTTON_STYLE))
            {
                _showLogs = !_showLogs;
            }

            if (GUILayout.Button("Toggle StackTrace", DebugView.BUTTON_STYLE))
            {
                _showStackTrace = !_showStackTrace;
            }
        }

        public override void PrintScrollViewContent()
        {
            foreach (LogMessage message in _messages)
            {
                // Errors are grouped with exceptions under one toggle; types outside these four,
                // such as asserts, never pass the filter.
                if (((message.LogType == LogType.Exception || message.LogType == LogType.Error) && _showExceptions) ||                      
                    (message.LogType == LogType.Warning && _showWarnings) ||
                    (message.LogType == LogType.Log && _showLogs))
                {
                    GUI.color = GetColor(message);
                    GUILayout.Label(message.Log);
                    if (_showStackTrace)
                    {
                        GUILayout.Label(message.StackTrace);
                    }
                }
            }
            // Resets the tint set inside the loop so later GUI is drawn in white.
            GUI.color = Color.white;
        }

        /// <summary>
        /// Log and unknown types map to white, errors and exceptions to red, warnings to yellow.
        /// </summary>
        private Color GetColor(LogMessage message)
        {
            switch (message.LogType)
            {
                case LogType.Log:
                    return Color.white;
                case LogType.Exception:
                case LogType.Error:
                    return Color.red;
                case LogType.Warning:
                    return Color.yellow;
                default:
                    return Color.white;
            }
        }
    }
}
