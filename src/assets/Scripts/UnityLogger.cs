/*
 * In debug builds only, routes messages from the core Logger to the Unity console by level; the
 * sample begin and end handlers are attached but have empty bodies.
 */
using GalsaNia.Core.Utils;
using UnityEngine;

public class UnityLogger : MonoBehaviour {

    private void Awake()
    {
        if (Debug.isDebugBuild)
        {
            GalsaNia.Core.Utils.Logger.LoggingMessage += Logger_LoggingMessage;
            GalsaNia.Core.Utils.Logger.BeginSampleHandler += Logger_BeginSample;
            GalsaNia.Core.Utils.Logger.EndSampleHandler += Logger_EndSample;
        }
    }

    private void Logger_EndSample(object sender, LogEventArgs e)
    {
    }

    private void Logger_BeginSample(object sender, LogEventArgs e)
    {
    }


    private void Logger_LoggingMessage(object sender, LogEventArgs e)
    {
        // Debug and Info both go to Debug.Log, and any level not listed here is dropped.
        switch(e.level)
        {
            case LogLevel.Debug:
            case LogLevel.Info:
                Debug.Log(e.message);
                break;

            case LogLevel.Warning:
                Debug.LogWarning(e.message);
                break;

            case LogLevel.Error:
                Debug.LogError(e.message);
                break;
        }
    }
}
