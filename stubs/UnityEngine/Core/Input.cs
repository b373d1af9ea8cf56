// Part of the Unity engine stand-in: Input. No device is read: nothing is pressed and there are no
// touches; the mouse is where the pointer the event system last handed on is (ExecuteEvents), as Unity's follows
// the pointer (on a touch screen the touch).
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }

        public static bool touchSupported
        {
            get { return false; }
        }

        public static bool simulateMouseWithTouches { get; set; } = true;

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static bool anyKey
        {
            get { return false; }
        }

        public static bool anyKeyDown
        {
            get { return false; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return Vector2.zero; }
        }

        public static Touch GetTouch(int index)
        {
            return touches.ElementAt(index);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        /// <summary>A key by its name ("space", "a", "f12"...).</summary>
        public static bool GetKeyDown(string name)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public float deltaTime { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        C = 99,
        JoystickButton2 = 332,
        JoystickButton3 = 333
    }
}
