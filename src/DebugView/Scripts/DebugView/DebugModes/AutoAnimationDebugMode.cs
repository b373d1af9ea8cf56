/*
 * Lets the user pick an AutoAnimationController in the scene and drive it by hand. Every state in
 * its debug info is a button that sets that visual state, and below each state its animations are
 * buttons that play them. The controllers are gathered on construction and on each Show, and the
 * first one is selected. Joystick buttons 2 and 3 and the arrow buttons cycle through them with
 * wrap-around. The current state and animation are drawn in yellow, and the selection is marked by
 * a gizmo sphere.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Unity.AnimationSystem.Config;

namespace GalsaNia.Code.Scripts.DebugView.DebugModes
{
    public class AutoAnimationDebugMode : AbstractDebugMode
    {
        private AutoAnimationController _selectedController = null;
        /// <summary>
        /// Kept in step with _selectedController by SetSelectedController; null whenever no
        /// controller is selected.
        /// </summary>
        private AutoAnimationDebugInfo _selectedDebugInfo = null;
        private List<AutoAnimationController> _controllers = new List<AutoAnimationController>();

        public AutoAnimationDebugMode() : base()
        {
            UpdateControllers();
        }

        public override string Name
        {
            get
            {
                return "AutoAnimation";
            }
        }
        public override string Description
        {
            get
            {
                return "Allows you to play animations and set states";
            }
        }

        public override int Priority
        {
            get
            {
                return 100;
            }
        }

        public override void Show()
        {
            base.Show();
            UpdateControllers();
        }

        private void UpdateControllers()
        {
            _controllers.Clear();
            _controllers.AddRange(Object.FindObjectsOfType<AutoAnimationController>());
            // With no controller in the scene this selects null, which also clears the debug info
            // and hides the content.
            SetSelectedController(_controllers.FirstOrDefault());
        }

        private void SetSelectedController(AutoAnimationController controller)
        {
            _selectedController = controller;
            if (controller != null)
            {
                _selectedDebugInfo = controller.DebugInfo;
            }
            else
            {
                _selectedDebugInfo = null;
            }
        }

        public override void Update(bool viewEnabled)
        {
            base.Update(viewEnabled);

            // Skips cycling on an empty list, where the modulo would divide by zero; the index
            // math matches the arrow buttons below.
            if (viewEnabled && _controllers.Count > 0)
            {
                if (Input.GetKeyDown(KeyCode.JoystickButton2))
                {
                    SetSelectedController(_controllers[(_controllers.IndexOf(_selectedController) + 1) % _controllers.Count]);
                }
                if (Input.GetKeyDown(KeyCode.JoystickButton3))
                {
                    SetSelectedController(_controllers[(_controllers.IndexOf(_selectedController) + _controllers.Count - 1) % _controllers.Count]);
                }
            }
        }

        public override void PrintStaticContent()
        {

        }

        public override void PrintScrollViewContent()
        {
            // Checks the debug info rather than the controller; both are set together, so a
            // non-null info also means the name label has a controller to read.
            if (_selectedDebugInfo != null)
            {
                GUILayout.BeginHorizontal();

                if (GUILayout.Button("<", DebugView.BUTTON_STYLE))
                {
                    SetSelectedController(_controllers[(_controllers.IndexOf(_selectedController) + _controllers.Count - 1) % _controllers.Count]);
                }
                GUILayout.Label(_selectedController.name, DebugView.LABEL_STYLE);
                GUILayout.FlexibleSpace();
                if (GUILayout.Button(">", DebugView.BUTTON_STYLE))
                {
                    SetSelectedController(_controllers[(_controllers.IndexOf(_selectedController) + 1) % _controllers.Count]);
                }

                GUILayout.EndHorizontal();
                foreach (string s in _selectedDebugInfo.States)
                {
                    PrintState(s);
                }
            }
        }

        public override void DrawGizmos()
        {
            base.DrawGizmos();

            if (_selectedController != null)
            {
                Gizmos.DrawWireSphere(_selectedController.transform.position, 0.5f);
            }
        }

        private void PrintState(string stateName)
        {
            // States use a 14-point bold left-aligned style, in yellow when it is the current
            // state; clicking switches to that state with a callback that does nothing.
            if (GUILayout.Button(stateName, CreateFontStyle(14, FontStyle.Bold, _selectedDebugInfo.CurrentStateName == stateName ? FontColor.Yellow : FontColor.Normal, TextAnchor.MiddleLeft)))
            {
                _selectedController.SetVisualState(stateName, OnVisualStateComplete, false);
            }

            foreach (var anim in _selectedDebugInfo.GetAnimations(stateName))
            {
                PrintAnimation(anim);
            }
        }

        private void PrintAnimation(AutoAnimationAnimConfig animation)
        {
            // Animations use a 12-point style and are yellow when equal to the debug info's
            // current animation; clicking plays the animation by name.
            if (GUILayout.Button(animation.Name, CreateFontStyle(12, FontStyle.Normal, _selectedDebugInfo.CurrentAnimation == animation ? FontColor.Yellow : FontColor.Normal, TextAnchor.MiddleLeft)))
            {
                _selectedController.PlayAnimation(animation.Name, OnAnimationComplete, false, false);
            }
        }

        private void OnAnimationComplete(AnimationResult result)
        {

        }

        private void OnVisualStateComplete(AnimationResult result)
        {

        }
    }
}
