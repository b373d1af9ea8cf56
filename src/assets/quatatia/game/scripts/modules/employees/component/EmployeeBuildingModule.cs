/*
 * Entity module that gives a building a context-menu button for opening the employees window. The
 * button is offered only when the building has no completion time or that time has passed, so a
 * building still being completed shows no such button. A click publishes a navigation message that
 * shows the employees window in balance mode.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Buildings;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeBuildingModule : IGameEntityModule, IContextMenuButtonProvider, IContextMenuProvider
    {
        private BuildingDataProvider _building;
        private IMessageBus _bus;

        public EmployeeBuildingModule(BuildingDataProvider building, IMessageBus bus)
        {
            _building = building;
            _bus = bus;
        }

        public bool AvoidContextMenuWhenHandled
        {
            get { return false; }
        }

        public Type ContextMenu
        {
            get { return typeof(BuildingContextMenu); }
        }

        public GameEntity Owner { get; set; }

        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {

            // A null completion time counts as finished, so the remaining-seconds check runs only
            // when a time is set.
            if (_building.Data.CompletionTime == null || _building.Data.CompletionTime.GetRemainingSeconds() <= 0)
            {
                yield return new ContextMenuButtonConfig
                {
                    Icon = "mitarbeiter_einstellen",
                    ClickDelegate = OnEmployeeButtonClicked
                };
            }

        }

        private void OnEmployeeButtonClicked(ContextMenuButton button)
        {
            _bus.Publish<Navigate>(new Navigate(this, typeof(EmployeesWindow), NavigateAction.Show, WindowMode.ShowBalance, null, true, true, true));
        }
    }
}
