using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Reports the errors and exceptions the game logs (Bootstrap.HandleLog) and failed asset loads to the
    /// server, at most MAX_ERRORS_REPORTED of them until the game restarts (ResetErrorCount).
    /// </summary>
    public class ErrorLogger
    {
        public const int MAX_ERRORS_REPORTED = 10;

        private readonly ErrorLoggerService _service;
        private int _errorCount;

        public ErrorLogger(ErrorLoggerService service)
        {
            _service = service;
        }

        public void LogError(LogType type, string message)
        {
            _errorCount++;
            if (_errorCount > MAX_ERRORS_REPORTED)
            {
                return;
            }

            _service.LogError(type.ToString(), message);
        }

        public void LogAssetLoadingError(string assetName, string error)
        {
            LogError(LogType.Error, "could not load asset " + assetName + ": " + error);
        }

        public void ResetErrorCount()
        {
            _errorCount = 0;
        }
    }
}
