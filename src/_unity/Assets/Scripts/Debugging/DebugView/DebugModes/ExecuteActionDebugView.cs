/*
 * Debug panel that lists every concrete VOAction subclass, lets the user pick one, and fills its
 * public properties from text fields by reflection. It then runs the action through
 * ExecuteActionCommandHandler wrapped in a DebugCommand. The type list and names are built once,
 * while property values are applied again to the same instance on every GUI pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Modules.Triggers.Actions.Debug;
using GalsaNia.Code.Scripts.DebugView;
using GalsaNia.Scripts.Debugging.Commands;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using UnityEngine;

namespace Assets.Scripts.Debugging.DebugView.DebugModes
{
    public class ExecuteActionDebugView : AbstractDebugMode
    {
        private IAction _selectedAction;
        private List<Type> _actionTypes;
        /// <summary>
        /// Starting both indexes at -1 means nothing is selected, and the first pick always counts
        /// as a change.
        /// </summary>
        private int _lastSelectedIndex = -1;
        private int _selectedIndex = -1;
        private string[] _actionTypeNames;
        private Dictionary<string, string> _paramsToDisplay;

        public override string Description
        {
            get { return "Debug actions"; }
        }

        public override string Name
        {
            get { return "Actions"; }
        }

        public override int Priority
        {
            get { return 11; }
        }

        public override void PrintScrollViewContent()
        {
            if (_actionTypes == null)
            {
                // Scans only the assembly that defines VOAction, sorted by name so the grid order
                // stays stable.
                _actionTypes = typeof(VOAction).Assembly.GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(VOAction)) && !t.IsAbstract)
                    .OrderBy(e => e.Name)
                    .ToList();
            }

            if (_actionTypeNames == null)
            {
                _actionTypeNames = _actionTypes.Select(e => e.Name.ToString()).ToArray();
            }

            // SelectionGrid returns the clicked index, or the index passed in when nothing is
            // clicked, so the choice persists across frames.
            _selectedIndex = GUILayout.SelectionGrid(_selectedIndex, _actionTypeNames, 1);

            if (_selectedIndex > -1)
            {
                var properties = _actionTypes[_selectedIndex].GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where(p => p.Name != "SortValue").ToList();

                // A new selection creates a fresh action and clears the texts, which are keyed by
                // lower-cased property name.
                if (_selectedIndex != _lastSelectedIndex)
                {
                    _paramsToDisplay = new Dictionary<string, string>();

                    _selectedAction = (IAction)Activator.CreateInstance(_actionTypes[_selectedIndex]);

                    foreach (var propertyInfo in properties)
                    {
                        _paramsToDisplay.Add(propertyInfo.Name.ToLower(), string.Empty);
                    }

                    _lastSelectedIndex = _selectedIndex;
                }

                GUILayout.BeginVertical();

                GUILayout.Label("Selected Action Params:");
                GUILayout.Label("BE CAREFUL, INCORRECT OR EMPTY PARAMS CAN CAUSE CRASHES!");

                foreach (var propertyInfo in properties)
                {
                    GUILayout.BeginHorizontal();

                    GUILayout.Label(propertyInfo.Name + ":");

                    var str = GUILayout.TextField(_paramsToDisplay[propertyInfo.Name.ToLower()]);

                    // Enum text is parsed case-insensitively and assigned on success; text that
                    // does not parse yet, such as a partial name, is kept and the property is left
                    // unchanged.
                    if (propertyInfo.PropertyType.IsEnum)
                    {
                        try
                        {
                            propertyInfo.SetValue(_selectedAction, Enum.Parse(propertyInfo.PropertyType, str, true), null);
                        }
                        catch (Exception)
                        {
                            _paramsToDisplay[propertyInfo.Name.ToLower()] = str;
                        }

                    }

                    else if (!String.IsNullOrEmpty(str))
                    {
                        // Convert.ChangeType throws for text it cannot convert, for example abc
                        // for an int property, and that exception leaves this method.
                        var val = Convert.ChangeType(str, propertyInfo.PropertyType);

                        propertyInfo.SetValue(_selectedAction, val, null);
                    }

                    // Stores the raw text on every pass, so the field keeps showing what was
                    // typed.
                    _paramsToDisplay[propertyInfo.Name.ToLower()] = str;

                    GUILayout.EndHorizontal();
                }

                GUILayout.EndVertical();
            }
            
           // The button is drawn even with nothing selected, but a command is created only once an
           // index is chosen; the action then runs with the values applied so far.
           if (GUILayout.Button("Execute Action", GalsaNia.Code.Scripts.DebugView.DebugView.BUTTON_STYLE) && _selectedIndex > -1)
           {
               var commandHandler = new ExecuteActionCommandHandler(_selectedAction);
               var command = new DebugCommand(commandHandler);
               command.Execute();
           }
        }

        public override void PrintStaticContent()
        {
            
        }

    }
}
