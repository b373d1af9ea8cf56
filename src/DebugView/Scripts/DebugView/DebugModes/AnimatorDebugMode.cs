/*
 * Lets the user pick one Animator in the scene and see the clips playing on its layer 0 with their
 * weights. The animators are gathered on construction and again on each Show, and the first one is
 * selected. Joystick buttons and on-screen arrows step through the list with wrap-around. The
 * selected animator is marked by a gizmo sphere.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Code.Scripts.DebugView.DebugModes
{
    public class AnimatorDebugMode : AbstractDebugMode
    {
        private Animator _selectedAnimator = null;
        /// <summary>
        /// Snapshot of the scene taken by UpdateControllers; animators created later appear only
        /// after the next Show.
        /// </summary>
        private List<Animator> _animators = new List<Animator>();

        public AnimatorDebugMode() : base()
        {
            UpdateControllers();
        }

        public override string Name
        {
            get
            {
                return "Animator";
            }
        }
        public override string Description
        {
            get
            {
                return "Allows you to debug animators";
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
            _animators.Clear();
            _animators.AddRange(Object.FindObjectsOfType<Animator>());
            // FirstOrDefault leaves the selection null when the scene has no Animator, which hides
            // the scroll view content.
            SetSelectedAnimator(_animators.FirstOrDefault());
        }

        private void SetSelectedAnimator(Animator controller)
        {
            _selectedAnimator = controller;
        }

        public override void Update(bool viewEnabled)
        {
            base.Update(viewEnabled);

            // The count check keeps the modulo below from dividing by zero.
            if (viewEnabled && _animators.Count > 0)
            {
                if (Input.GetKeyDown(KeyCode.JoystickButton2))
                {
                    // Steps forward with wrap-around: with three animators, index 2 goes to
                    // (2+1)%3 = 0; a selection not in the list gives IndexOf -1 and lands on 0.
                    SetSelectedAnimator(_animators[(_animators.IndexOf(_selectedAnimator) + 1) % _animators.Count]);
                }
                if (Input.GetKeyDown(KeyCode.JoystickButton3))
                {
                    // Steps back; adding Count keeps the sum non-negative, so index 0 with three
                    // animators gives (0+3-1)%3 = 2.
                    SetSelectedAnimator(_animators[(_animators.IndexOf(_selectedAnimator) + _animators.Count - 1) % _animators.Count]);
                }
            }
        }

        public override void PrintStaticContent()
        {

        }

        public override void PrintScrollViewContent()
        {
            if (_selectedAnimator != null)
            {
                GUILayout.BeginHorizontal();

                if (GUILayout.Button("<", DebugView.BUTTON_STYLE))
                {
                    SetSelectedAnimator(_animators[(_animators.IndexOf(_selectedAnimator) + _animators.Count - 1) % _animators.Count]);
                }
                GUILayout.Label(_selectedAnimator.name, DebugView.LABEL_STYLE);
                GUILayout.FlexibleSpace();
                if (GUILayout.Button(">", DebugView.BUTTON_STYLE))
                {
                    SetSelectedAnimator(_animators[(_animators.IndexOf(_selectedAnimator) + 1) % _animators.Count]);
                }

                GUILayout.EndHorizontal();
                PrintState(_selectedAnimator);
            }
        }

        /// <summary>
        /// Lists the clips currently playing on layer 0 with their blend weights, then the sum of
        /// those weights.
        /// </summary>
        private void PrintState(Animator animator)
        {
            float totalclipWeight = 0;
            foreach(AnimatorClipInfo clipInfo in animator.GetCurrentAnimatorClipInfo(0))
            {
                GUILayout.Label(string.Format("{0}: {1}", clipInfo.clip.name, clipInfo.weight), DebugView.LABEL_STYLE);
                totalclipWeight += clipInfo.weight;
            }
            GUILayout.Label("total weight: " + totalclipWeight);
        }

        /// <summary>
        /// Formats a parameter by reading it with the getter that matches its type; triggers and
        /// any other type give "unknown".
        /// </summary>
        private string GetParameterValue(Animator animator, AnimatorControllerParameter parameter)
        {
            switch(parameter.type)
            {
                case AnimatorControllerParameterType.Bool:
                    return animator.GetBool(parameter.name).ToString();
                case AnimatorControllerParameterType.Float:
                    float value = animator.GetFloat(parameter.name);
                    return value.ToString();
                case AnimatorControllerParameterType.Int:
                    return animator.GetInteger(parameter.name).ToString();
                default:
                    return "unknown";
            }
        }

        public override void DrawGizmos()
        {
            base.DrawGizmos();

            if (_selectedAnimator != null)
            {
                // Marks the selected animator in the scene with a wire sphere of radius 0.5.
                Gizmos.DrawWireSphere(_selectedAnimator.transform.position, 0.5f);
            }
        }
    }
}
