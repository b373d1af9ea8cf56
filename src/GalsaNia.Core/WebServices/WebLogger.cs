namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Logs the errors of web service calls that their callers only note.
    /// </summary>
    public static class WebLogger
    {
        public static void Log(WebError error)
        {
            UnityEngine.Debug.LogWarning("Web service error: " + error);
        }
    }
}
