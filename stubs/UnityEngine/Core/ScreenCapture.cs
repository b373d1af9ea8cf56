// Part of the Unity engine stand-in: ScreenCapture: nothing is rendered, so no picture is written.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            Debug.LogWarning("CaptureScreenshot: nothing is rendered, no screenshot written to " + filename);
        }
    }
}
