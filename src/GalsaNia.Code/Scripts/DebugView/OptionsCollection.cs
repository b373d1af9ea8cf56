using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Code.Scripts.DebugView
{
    /// <summary>
    /// The buttons and headers of an options debug mode, in groups: only the current group's entries are shown
    /// (null is the top group); a group option opens another group. A pressed option runs on the next
    /// <see cref="Update"/>, outside the GUI pass.
    /// </summary>
    public class OptionsCollection
    {
        private class Entry
        {
            public string Label;
            public string Group;
            public Action Action;
            public bool IsGroup;
            public string TargetGroup;
            public bool IsHeader;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        private Entry _pressed;

        public string CurrentGroup { get; private set; }

        public void AddOption(string label, Action action, string group)
        {
            _entries.Add(new Entry { Label = label, Action = action, Group = group });
        }

        /// <summary>
        /// An option shown in <paramref name="group"/> that opens <paramref name="targetGroup"/>.
        /// </summary>
        public void AddGroupOption(string label, string group, string targetGroup)
        {
            _entries.Add(new Entry { Label = label, Group = group, IsGroup = true, TargetGroup = targetGroup });
        }

        public void AddHeader(string text, string group)
        {
            _entries.Add(new Entry { Label = text, Group = group, IsHeader = true });
        }

        /// <summary>
        /// The labels shown in the current group.
        /// </summary>
        public IEnumerable<string> CurrentLabels
        {
            get
            {
                foreach (Entry entry in _entries)
                {
                    if (entry.Group == CurrentGroup)
                    {
                        yield return entry.Label;
                    }
                }
            }
        }

        /// <summary>
        /// Presses the option of the current group with this label; it runs on the next <see cref="Update"/>.
        /// </summary>
        public void Press(string label)
        {
            _pressed = _entries.Find(entry => entry.Group == CurrentGroup && !entry.IsHeader && entry.Label == label);
        }

        public void Clear()
        {
            _entries.Clear();
            _pressed = null;
        }

        public void Update()
        {
            Entry pressed = _pressed;
            _pressed = null;
            if (pressed == null)
            {
                return;
            }
            if (pressed.IsGroup)
            {
                CurrentGroup = pressed.TargetGroup;
            }
            else if (pressed.Action != null)
            {
                pressed.Action();
            }
        }

        public void PrintContent()
        {
            foreach (Entry entry in _entries.ToArray())
            {
                if (entry.Group != CurrentGroup)
                {
                    continue;
                }
                if (entry.IsHeader)
                {
                    GUILayout.Label(entry.Label, DebugView.LABEL_STYLE);
                }
                else if (GUILayout.Button(entry.Label, DebugView.BUTTON_STYLE))
                {
                    _pressed = entry;
                }
            }
        }
    }
}
