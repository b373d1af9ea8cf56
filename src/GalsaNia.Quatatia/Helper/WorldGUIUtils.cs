using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Positions between the park (world), the screen and the game's UI canvases (found by name, "UI_Ingame",
    /// "UI_PopUp"...); a canvas' units are screen pixels divided by the canvas' scale.
    /// </summary>
    public static class WorldGUIUtils
    {
        public const string DEFAULT_CANVAS = "UI_Ingame";

        /// <summary>
        /// Where a world position is seen on the named canvas (through the main camera).
        /// </summary>
        public static Vector2 World2UIPosition(this Vector3 worldPosition, string canvasName = DEFAULT_CANVAS)
        {
            Vector2 screen = WorldToScreenPoint(worldPosition);
            float scale = CanvasScale(canvasName);
            return new Vector2(screen.x / scale, screen.y / scale);
        }

        /// <summary>
        /// The mouse position in the named canvas' units.
        /// </summary>
        public static Vector2 MousePosition(string canvasName)
        {
            float scale = CanvasScale(canvasName);
            Vector3 mouse = UnityEngine.Input.mousePosition;
            return new Vector2(mouse.x / scale, mouse.y / scale);
        }

        /// <summary>
        /// A position in the named canvas' units, in screen pixels.
        /// </summary>
        public static Vector2 ScaledToScreen(this Vector2 position, string canvasName)
        {
            float scale = CanvasScale(canvasName);
            return new Vector2(position.x * scale, position.y * scale);
        }

        public static Vector2 ScaledToScreen(Vector3 position, string canvasName)
        {
            return ScaledToScreen(new Vector2(position.x, position.y), canvasName);
        }

        /// <summary>
        /// The screen point of a UI element's position (a screen-space canvas' elements sit at screen pixels).
        /// </summary>
        public static Vector2 ToScreenPoint(RectTransform rectTransform)
        {
            Vector3 position = rectTransform.position;
            return new Vector2(position.x, position.y);
        }

        /// <summary>
        /// Where a world position is seen on screen, in pixels, through the main camera.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Vector3 worldPosition)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return new Vector2(worldPosition.x, worldPosition.y);
            }
            Vector3 local = camera.transform.worldToLocalMatrix.MultiplyPoint3x4(worldPosition);
            float halfHeight = camera.orthographic
                ? camera.orthographicSize
                : Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            float halfWidth = halfHeight * camera.aspect;
            if (halfHeight == 0f || halfWidth == 0f)
            {
                return Vector2.zero;
            }
            float viewportX = local.x / (2f * halfWidth) + 0.5f;
            float viewportY = local.y / (2f * halfHeight) + 0.5f;
            return new Vector2(viewportX * camera.pixelWidth, viewportY * camera.pixelHeight);
        }

        private static float CanvasScale(string canvasName)
        {
            GameObject canvas = string.IsNullOrEmpty(canvasName) ? null : GameObject.Find(canvasName);
            if (canvas == null)
            {
                return 1f;
            }
            float scale = canvas.transform.localScale.x;
            return scale > 0f ? scale : 1f;
        }
    }
}
