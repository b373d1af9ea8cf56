// Stands in for the UBH Enterprise Kit's OrientationHelper: the screen's orientation from its size, and
// whether it changed since the last look.
using UnityEngine;

namespace UBHEnterpriseKit
{
    public static class OrientationHelper
    {
        private static bool? _wasLandscape;

        public static bool IsLandscape
        {
            get { return Screen.width >= Screen.height; }
        }

        public static bool IsPortrait
        {
            get { return Screen.height > Screen.width; }
        }

        public static bool HasOrientationChanged()
        {
            bool landscape = IsLandscape;
            bool changed = _wasLandscape != landscape;
            _wasLandscape = landscape;
            return changed;
        }
    }
}
