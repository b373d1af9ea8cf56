/*
 * Debug mode listing daily task ids in a one-column selection grid and, on button press, running a
 * debug command that creates the selected daily task. The id list is read from the task manager
 * only on first draw and then kept, so daily tasks added later do not appear.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Debugging.Commands;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Debug;
using UnityEngine;

namespace GalsaNia.Code.Scripts.DebugView.DebugModes
{
    public class DailyTaskDebugView : AbstractDebugMode
    {
        /// <summary>
        /// Daily task manager instance
        /// </summary>
        private ITaskManager _taskManager
        {
            // Resolved from the global service locator on every access rather than stored.
            get { return ServiceLocator.Instance.GetService<ITaskManager>(); }
        }

        /// <summary>
        /// Currently selected task id index
        /// </summary>
        private int _selectedIndex;

        /// <summary>
        /// array of all daily task ids.
        /// </summary>
        private string[] _taskIds;

        public override string Name
        {
            get { return "DailyTasks"; }
        }

        public override string Description
        {
            get { return "Debug daily tasks"; }
        }

        public override void PrintScrollViewContent()
        {
            if (_taskIds == null)
            {
                _taskIds = _taskManager.DailyTasks.Select(e => e.Id.Value).ToArray();
            }

            // SelectionGrid returns the clicked index, else the current one; the field starts at
            // zero, so the first id is selected by default.
            _selectedIndex = GUILayout.SelectionGrid(_selectedIndex, _taskIds, 1);

            if (GUILayout.Button("Create DailyTask", DebugView.BUTTON_STYLE))
            {
                var debugCommand = new CreateDailyTaskCommandHandler(_taskIds[_selectedIndex]);
                var command = new DebugCommand(debugCommand);
                command.Execute();
            }
        }

        public override void PrintStaticContent()
        {
        }

        public override int Priority
        {
            get { return 11; }
        }
    }
}
