/*
 * Saves a screenshot each time the configured key goes down in a frame, or when Capture is run
 * from the component's Inspector context menu, numbering files with a running counter.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    using Input = UnityEngine.Input;
    class ScreenShot : MonoBehaviour
    {
        public int Counter;

        public string Key = "space";

        public string Path = "D:/Screenshots/";

        public string Prefix = "Screenshot_";

        public string Suffix = ".png";

        [ContextMenu("Capture")]
        private void Capture()
        {
            // The file name is built by plain concatenation, so Path must end with a separator;
            // with the defaults and Counter 3 it is D:/Screenshots/Screenshot_3.png.
            ScreenCapture.CaptureScreenshot(Path + Prefix + Counter + Suffix);
            Counter++;
        }

        public void Update()
        {
            if (Input.GetKeyDown(Key))
            {
                Capture();
            }
        }
    }
}
