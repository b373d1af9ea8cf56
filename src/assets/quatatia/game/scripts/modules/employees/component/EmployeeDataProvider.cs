/*
 * Per-employee entity module that holds the employee's data and template, resolves its team
 * through the employee manager and reacts to simulation updates. In the player's own park, each
 * update opens the contract-expired window once, when the team's contract has passed but the team
 * is not yet marked expired. It also shows an XP pin while any work entry has collected at least
 * 10 XP. Committing that pin plays a sound and runs GrantEmployeeXP, which zeroes the collected
 * XP, so a later update hides the pin again.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Buildings;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.Batches;
using UnityEngine;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Scripts;
using GalsaNia.Quatatia.Modules.Enclosures;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeDataProvider : ISimulationListener, ITemplateNameProviderModule, IPinActionHandler
    {
        public VOEmployee Data {
            get {
                return _data;
            }
        }

        public GameEntity Owner {
            get {
                return _owner;
            }
        }

        public string TemplateName
        {
            get
            {
                return _template.Id;
            }
        }

        public GameEntityType GameEntityType {
            get {
                return GameEntityTypeZoo.EMPLOYEES;
            }
        }

        public VOEmployeeTemplate Template {
            get {
                return _template;
            }
        }

        public VOEmployeeTeam EmployeeTeam {
            get {
                // The team is looked up by the employee's team id and cached. If no team matches,
                // null is not cached, so the lookup repeats on every access.
                return _employeeTeam ?? (_employeeTeam = _employeeManager.EmployeeTeams.FirstOrDefault(each => { return each.Id == Data.EmployeeTeamId; }));
            }
        }

        public bool IsEmployeeActive()
        {
            return !EmployeeTeam.Expired && !EmployeeTeam.ContractTime.isPast();
        }

        /// <summary>
        /// Each provider has its own instance, and CommitPinAction recognizes it by reference. A
        /// pin config built elsewhere with the same values would therefore not match.
        /// </summary>
        private readonly PinConfig XP_PIN = new PinConfig("xp", PinBaseType.StandardPin, float.PositiveInfinity) { IconName = "icon_level", Depth = 1, OffsetY = 300, IsBurstPin = true };


        private readonly VOEmployee _data;
        private readonly GameEntity _owner;
        private readonly VOEmployeeTemplate _template;
        private readonly IBatchManager _batchManager;
        private readonly IMessageBus _bus;
        /// <summary>
        /// Keeps the expiry window from being reopened on every update while the contract stays
        /// past and the team is not marked expired.
        /// </summary>
        private bool _popupOpen;
        private readonly PinModule _pinModule;
        private readonly IEmployeeManager _employeeManager;
        private VOEmployeeTeam _employeeTeam;
        private bool _isOwnPark;

        public EmployeeDataProvider(GameEntity owner, VOEmployeeTemplate template, VOEmployee data, GameEntityType type, IBatchManager batchManager, IMessageBus bus, PinModule pinModule, IEmployeeManager manager, bool isOwnPark)
        {
            _template = template;
            _data = data;
            _owner = owner;
            _batchManager = batchManager;
            _bus = bus;
            _pinModule = pinModule;
            _employeeManager = manager;
            _isOwnPark = isOwnPark;
        }

        public void AdvanceSimulation(ParkState state)
        {

        }

        public void UpdateSimulation()
        {
            // Parks other than the player's own get no expiry window and no XP pin.
            if(!_isOwnPark)
            {
                return;
            }

            if (!_popupOpen && !EmployeeTeam.Expired && EmployeeTeam.ContractTime.isPast())
            {
                _popupOpen = true;
                _bus.Publish<Navigate>(new Navigate(this, typeof(EmployeeExpiredWindow), NavigateAction.Show, WindowMode.ShowOverlay, null, true, true, true));
            }
            else if (!EmployeeTeam.ContractTime.isPast())
            {
                // Once the contract lies in the future again, for example after an extension, the
                // flag is cleared so a later expiry can open the window again. A team already
                // marked expired with a past contract meets neither branch and leaves the flag as
                // it is.
                _popupOpen = false;
            }

            // Checked on every update, so the pin goes away as soon as no entry holds 10 or more
            // XP, for example after GrantEmployeeXP has zeroed them.
            if (Data.WorkLog.Any(each => each.XPCollected >= 10))
            {
                _pinModule.ShowPin(XP_PIN);
            }
            else
            {
                _pinModule.HidePin(XP_PIN);
            }

        }

        private void OnExpiredPopupClose(GalsaNia.Quatatia.Modules.Notifications.INotification notification)
        {
            // Clearing the flag lets the expiry window be opened again on a later update.
            _popupOpen = false;
        }

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Only the provider's own XP pin triggers the grant; other pin configs are ignored.
            if (pinConfig == XP_PIN)
            {
                ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("xp_einsammeln");


                GrantEmployeeXP grant = new GrantEmployeeXP(this);
                grant.Execute();
            }
        }
    }
}
