/*
 * Builds its mode list once in Awake by reflecting over its own assembly, then routes Unity's
 * frame, GUI and gizmo callbacks to the modes. SetMode is the single switch point: it hides the
 * old mode before showing the new one. Every mode is updated each frame, and a flag tells each
 * whether it is the visible one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Code.Scripts.DebugView.DebugModes;
using UnityEngine;

namespace GalsaNia.Code.Scripts.DebugView
{
    /// <summary>
    /// The in-game debug overlay (added by Bootstrap in debug and tester builds): it lists every debug mode of the
    /// program (each <see cref="AbstractDebugMode"/> with a constructor taking nothing or the view), highest
    /// <see cref="AbstractDebugMode.Priority"/> first, starts on the index mode, and drives the selected mode:
    /// Update every frame, its content on the GUI pass, its gizmos; beside its "X" (close), a button leads back to the
    /// index. Closed, it shows a small "Debug" button that opens it.
    /// </summary>
    public class DebugView : MonoBehaviour
    {
        /// <summary>
        /// These static styles can be changed, and any change reaches every user of them, including
        /// the OptionsCollection buttons and headers.
        /// </summary>
        public static GUIStyle BUTTON_STYLE = new GUIStyle { fontSize = 24 };

        public static GUIStyle LABEL_STYLE = new GUIStyle { fontSize = 20 };

        private List<AbstractDebugMode> _modes;

        private Vector2 _scrollPosition;

        public bool ViewEnabled { get; set; }

        public List<AbstractDebugMode> Modes
        {
            get { return _modes; }
        }

        public AbstractDebugMode CurrentMode { get; private set; }

        private void Awake()
        {
            _modes = CreateModes();
            // Falls back to the highest-priority mode when no index mode exists; with no modes at
            // all, CurrentMode stays null, which SetMode and the callbacks allow.
            SetMode(_modes.OfType<IndexDebugMode>().FirstOrDefault() ?? _modes.FirstOrDefault());
        }

        public void SetMode(AbstractDebugMode mode)
        {
            if (CurrentMode != null)
            {
                CurrentMode.Hide();
            }
            CurrentMode = mode;
            if (CurrentMode != null)
            {
                CurrentMode.Show();
                // Options modes rebuild their buttons on each show, so their entries reflect the
                // state at that moment.
                if (CurrentMode is AbstractOptionsDebugMode)
                {
                    (CurrentMode as AbstractOptionsDebugMode).RebuildOptions();
                }
            }
        }

        private void Update()
        {
            foreach (AbstractDebugMode mode in _modes)
            {
                // Modes that are not selected, or all modes while the view is closed, still get
                // Update with false.
                mode.Update(ViewEnabled && mode == CurrentMode);
            }
        }

        private void OnGUI()
        {
            if (!ViewEnabled)
            {
                if (GUI.Button(new Rect(0f, 0f, 80f, 40f), "Debug"))
                {
                    ViewEnabled = true;
                }
                return;
            }
            if (CurrentMode == null)
            {
                return;
            }
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("X", BUTTON_STYLE))
            {
                ViewEnabled = false;
            }
            // The index button is left out while the index mode is already shown.
            IndexDebugMode index = _modes.OfType<IndexDebugMode>().FirstOrDefault();
            if (index != null && CurrentMode != index && GUILayout.Button(index.Name, BUTTON_STYLE))
            {
                SetMode(index);
            }
            GUILayout.Label(CurrentMode.Name, LABEL_STYLE);
            CurrentMode.PrintStaticContent();
            GUILayout.EndHorizontal();
            // One scroll position serves every mode, so a new mode opens at the offset left by the
            // previous one.
            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
            CurrentMode.PrintScrollViewContent();
            GUILayout.EndScrollView();
        }

        private void OnDrawGizmos()
        {
            if (CurrentMode != null)
            {
                CurrentMode.DrawGizmos();
            }
        }

        private List<AbstractDebugMode> CreateModes()
        {
            var modes = new List<AbstractDebugMode>();
            foreach (Type type in typeof(DebugView).Assembly.GetTypes())
            {
                // Abstract types and open generic types cannot be instantiated, so they are
                // skipped.
                if (type.IsAbstract || type.IsGenericTypeDefinition || !typeof(AbstractDebugMode).IsAssignableFrom(type))
                {
                    continue;
                }
                AbstractDebugMode mode = null;
                try
                {
                    // A constructor taking the view wins over a parameterless one; a type with
                    // neither is left out without a warning.
                    if (type.GetConstructor(new[] { typeof(DebugView) }) != null)
                    {
                        mode = (AbstractDebugMode)Activator.CreateInstance(type, new object[] { this });
                    }
                    else if (type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        mode = (AbstractDebugMode)Activator.CreateInstance(type);
                    }
                }
                catch (Exception e)
                {
                    // Activator wraps constructor exceptions, so the inner exception's message is
                    // logged when there is one.
                    Debug.LogWarning("Debug mode " + type.Name + " left out: " + (e.InnerException ?? e).Message);
                }
                if (mode != null)
                {
                    modes.Add(mode);
                }
            }
            // OrderByDescending is stable, so modes of equal Priority keep the order in which the
            // assembly lists their types.
            return modes.OrderByDescending(mode => mode.Priority).ToList();
        }
    }
}
