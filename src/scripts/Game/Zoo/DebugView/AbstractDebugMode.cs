using System.ComponentModel;
using UnityEngine;

namespace GalsaNia.Code.Scripts.DebugView {

    /// <summary>
    /// AbstractClass for all in-game debug options
    /// </summary>
    public abstract class AbstractDebugMode {

        /// <summary>
        /// Normal maps to white in CreateFontStyle.
        /// </summary>
        protected enum FontColor {
            Normal,
            Black,
            Yellow,
            Red
        }

        protected bool _active;

        /// <summary>
        /// Returns true if clicks are beeing discarded
        /// </summary>
        public virtual bool BlockInput {
            get { return false; }
        }

        /// <summary>
        /// name of your mode
        /// </summary>
        public abstract string Name {get;}
        
        /// <summary>
        /// extended description
        /// </summary>
        public abstract string Description {get;}

        /// <summary>
        /// Priority in the modeSelection (Higher is shown first)
        /// </summary>
        public abstract int Priority {get;}

        /// <summary>
        /// Called by show()
        /// </summary>
        public virtual void Show() {
            _active = true;
        }

        /// <summary>
        /// Called by hide()
        /// </summary>
        public virtual void Hide() {
            _active = false;
        }

        /// <summary>
        /// Called by Update
        /// </summary>
        /// <param name="viewEnabled">If this is the active debug mode</param>
        public virtual void Update(bool viewEnabled) {}

		/// <summary>
		/// Called by OnDrawGizmos
		/// </summary>
		public virtual void DrawGizmos() {}

		protected void DrawSquare(Vector3 pos, float spacing, Color color) {
			Gizmos.color = color;
			// A flat box 0.1 high and spacing wide on X and Z, centered on pos.
			var size = new Vector3(spacing, 0.1f, spacing);
			Gizmos.DrawCube(pos, size);
		}

		protected void DrawArrow(Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f) {
			Gizmos.color = color;
			Gizmos.DrawRay(pos, direction);
			// The forward vector is rotated by 180 plus or minus the angle around Y in the arrow's
			// frame. Both head rays therefore point back from the tip, arrowHeadAngle to either
			// side.
			Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 + arrowHeadAngle, 0) * new Vector3(0, 0, 1);
			Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 - arrowHeadAngle, 0) * new Vector3(0, 0, 1);
			Gizmos.DrawRay(pos + direction, right * arrowHeadLength);
			Gizmos.DrawRay(pos + direction, left * arrowHeadLength);
		}

        /// <summary>
        /// Print Content which is not in Scrollview
        /// Is position is relative left to right
        /// </summary>
        public abstract void PrintStaticContent();

        /// <summary>
        /// Print Content which IS in Scrollview
        /// is position is relative top to bottom
        /// </summary>
        public abstract void PrintScrollViewContent();

        private Color? color;
        /// <summary>
        /// The original color is saved only on the first call, so repeated calls still restore the
        /// color from before the first. Restore acts once per save.
        /// </summary>
        protected void SetGuiBackgroundColor(Color c) {
            if (!color.HasValue) {
                color = new Color?(GUI.backgroundColor);
            }
            GUI.backgroundColor = c;
        }

        protected void RestoreGuiBackgroundColor() {
            if (color.HasValue) {
                GUI.backgroundColor = color.Value;
                color = null;
            }
        }

        private Texture2D _bgTexture;
        private GUIStyle _bgStyle;
        protected GUIStyle GetBackgroundStyle() {
            // The texture and style are built once and then reused. A single half-transparent grey
            // pixel is stretched as the background.
            if (_bgTexture == null) {
                _bgTexture = new Texture2D(1, 1);
                _bgTexture.SetPixel(0, 0, new Color(0.5f, 0.5f, 0.5f, 0.5f));
                _bgTexture.Apply();
            }
            if (_bgStyle == null) {
                _bgStyle = new GUIStyle();
                _bgStyle.normal.background = _bgTexture;
            }
            return _bgStyle;
        }

        /// <summary>
        /// A new style is allocated on every call.
        /// </summary>
        protected GUIStyle CreateFontStyle(int fontSize, FontStyle style = FontStyle.Normal, FontColor color = FontColor.Normal, TextAnchor alignment = TextAnchor.MiddleLeft) {
            GUIStyle resultStyle = new GUIStyle();
            resultStyle.fontSize = fontSize;
            resultStyle.fontStyle = style;
            resultStyle.alignment = alignment;
            switch(color) {
                case FontColor.Black: {
                        resultStyle.normal.textColor = Color.black;
                        break;
                    }
                case FontColor.Yellow: {
                        resultStyle.normal.textColor = Color.yellow;
                        break;
                    }
                case FontColor.Red: {
                        resultStyle.normal.textColor = Color.red;
                        break;
                    }
                // Normal and any other value give white text.
                default: {
                        resultStyle.normal.textColor = Color.white;
                        break;
                    }
            }
            return resultStyle;
        }

    }
}
