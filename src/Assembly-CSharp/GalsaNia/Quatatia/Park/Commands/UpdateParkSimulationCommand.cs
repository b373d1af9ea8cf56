/*
 * Gathers what happened in the park while the player was away and reports it to the backend
 * simulation. ExecuteCommand turns the time since the last simulated update into whole minutes,
 * corrected by the client/server time difference and capped at one day. It then chooses among
 * three cases: under a minute it does nothing, for one or two minutes it uses per-visitor rates,
 * and for longer it simulates garbagemen, gardeners and zookeepers against the waste produced.
 * Results go into ParkState.ParkStateData and the fields that AddTransferData sends. ActionDone
 * parses the backend reply, counts a played day when the reply reports one, and publishes a
 * ParkBackendSimulationMessage.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Employees.Modules;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Commands
{
    public class UpdateParkSimulationCommand : AbstractCommand
    {
        /// <summary>
        /// Whole-minute seconds of absence, at most 86400.
        /// </summary>
        private int _absentSeconds;

        private IVisitorManager _visitorManager;
        private Modules.Employees.IEmployeeManager _employeeManager;
        private int _currentVisitors;
        /// <summary>
        /// With a value of 1, the tick update in ExecuteCommand always resets LastSimTick to 0. For
        /// example, 0 + 1 &gt;= 1 gives 0.
        /// </summary>
        private const int WORKTICKS = 1;
        private float _wasteToSpawn;
        private float _totalWasteToDistribute;
        private int _wateredPlants;
        private int _absentMinutes;

        private ParkState _parkState;

        public UpdateParkSimulationCommand(ParkState parkState)
        {
            _parkState = parkState;
            _batchType = BatchType.Instant;
            _visitorManager = ServiceLocator.Instance.GetService<IVisitorManager>();
            _employeeManager = ServiceLocator.Instance.GetService<Modules.Employees.IEmployeeManager>();
        }

        public override string CommandName
        {
            get { return "updateParkSimulation"; }
        }

        protected override void ExecuteCommand()
        {
            var serverTimeDiff = DateUtils.ClientServerTimeDiff;
            // will return postive seconds here if user time is ahead of server time
            _absentSeconds = Math.Min((int)DateTime.UtcNow.Subtract(_parkState.LastSimUpdate).Subtract(serverTimeDiff).TotalSeconds, 24 * 60 * 60);

            // Truncates to whole minutes. For example, 185 seconds gives 3 minutes, and
            // _absentSeconds becomes 180. A negative difference from clock skew also ends up below
            // 60 and takes the no-op branch.
            _absentMinutes = (_absentSeconds - (_absentSeconds % 60)) / 60;
            // we want to simulate full minutes, everything else gets dropped
            _absentSeconds = _absentMinutes * 60;

            _parkState.LastSimTick = (_parkState.LastSimTick + 1 >= WORKTICKS) ? 0 : _parkState.LastSimTick + 1;

            _parkState.WasOffline = false;

            var ticketOfficeIncreasePerVisitor = 0f;
            var basePurchaseAdditionCoefficient = 0f;
            var wasteIncreasePerVisitor = 0f;
            _wasteToSpawn = 0;
            _wateredPlants = 0;
            _totalWasteToDistribute = 0;

            // Stays -1 unless the long offline path runs and sets it to 0.
            var newPendingWaste = -1f;

            //shorter then one minute offline? noop
            if (_absentSeconds < 60)
            {
                // do nothing
            }
            else
            {
                // we can have money, purchases and waste
                ticketOfficeIncreasePerVisitor = _absentSeconds * Const.Get("office_money_per_second_per_visitor");
                // The raw seconds count is what gets sent as the purchase coefficient.
                basePurchaseAdditionCoefficient = _absentSeconds;

                // Because the seconds are whole minutes, this path runs from 180 seconds on, while
                // 60 and 120 take the minutely path.
                if(_absentSeconds > 120)
                { 
                    var currentVisitors = _visitorManager.CalcMaxVisitors();
                    _currentVisitors = currentVisitors;
                    _parkState.WasOffline = true;
                    _parkState.LastSimTick = 0;

                    wasteIncreasePerVisitor = 0;

                    // Waste per visitor over the whole absence. With 10 minutes, a rate of 0.1 and
                    // 50 visitors, the floor below gives 50.
                    var wastePerVisitorAndMinute = _absentMinutes * Const.Get("waste_per_minute_per_visitor");


                    _wasteToSpawn = Mathf.Floor(wastePerVisitorAndMinute * currentVisitors);
                    _totalWasteToDistribute = _wasteToSpawn;

                    var wasteManager = ServiceLocator.Instance.GetService<Modules.Waste.IWasteManager>();

                    var employeeEntities = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.EMPLOYEES);

                    // Order matters. Garbagemen reduce the waste through the ref argument first,
                    // the remainder then goes to bins, and whatever the bin call returns is
                    // subtracted.
                    SimulateWorkGarbageMans(employeeEntities, ref _wasteToSpawn);
                    _wateredPlants = SimulateWorkGardeners(employeeEntities);
                    SimulateWorkZookeepers(employeeEntities);

                    _wasteToSpawn -= wasteManager.DistributeWasteToBins((int)_wasteToSpawn);

                    // Caps leftover waste at 100 per visitor, so 20 visitors allow at most 2000.
                    _wasteToSpawn = Mathf.Min(_wasteToSpawn, currentVisitors*100);
                    newPendingWaste = 0;
                }
                else
                {
                    // For short absences only a per-visitor rate and the current visitor count go
                    // to the backend, with no employee simulation.
                    wasteIncreasePerVisitor = Const.Get("waste_per_minute_per_visitor");
                    // minutely simulation
                    _currentVisitors = _visitorManager.CurrentVisitors;

                }
                
            }

            var data = new ParkStateData
            {
                TicketOfficeIncreasePerVisitor = ticketOfficeIncreasePerVisitor,
                BasePurchaseIncreasePerVisitor = basePurchaseAdditionCoefficient,
                WasteIncreasePerVisitor = wasteIncreasePerVisitor,
                WasteToSpawn = _wasteToSpawn,
                NewPendingWaste = newPendingWaste
            };

            _parkState.ParkStateData = data;

            // Moved to server-adjusted now only after the employee simulations have read the old
            // value.
            _parkState.LastSimUpdate = DateTime.UtcNow.Subtract(serverTimeDiff);
        }

        /// <summary>
        /// Rounds toward zero to whole minutes. For example, 125.7 gives 120, and -30 gives 0.
        /// </summary>
        int GetSafeSeconds(double unsafeSeconds)
        {
            int safeSeconds = 0;

            safeSeconds = (int)(unsafeSeconds - (unsafeSeconds % 60));

            return safeSeconds;
        }

        /// <summary>
        /// Only garbagemen whose team contract runs past LastSimUpdateWithDiff work. Each works the
        /// smaller of its remaining contract time and the absence. The waste value is passed
        /// through each one in turn, so each garbageman sees what the previous one left.
        /// </summary>
        void SimulateWorkGarbageMans(IEnumerable<Core.Game.Entities.GameEntity> employeeEntities, ref float wasteToSpawn)
        {
            var garbageManEntities = employeeEntities.Where(each => each.GetModule<Modules.Employees.EmployeeDataProvider>().Template.EmployeeType == Modules.Employees.EmployeeType.Garbageman);
            foreach (var entity in garbageManEntities)
            {
                var garbageManModule = entity.GetModule<GarbageManModule>();
                var employeeTeam = _employeeManager.EmployeeTeams.FirstOrDefault(each => each.Id == entity.GetModule<Modules.Employees.EmployeeDataProvider>().Data.EmployeeTeamId);

                if (employeeTeam.ContractTime.DateTime > _parkState.LastSimUpdateWithDiff)
                {
                    var workSecondsToSimulate = Math.Min(GetSafeSeconds(employeeTeam.ContractTime.DateTime.Subtract(_parkState.LastSimUpdateWithDiff).TotalSeconds), _absentSeconds);
                    wasteToSpawn = garbageManModule.SimulateWork(workSecondsToSimulate, wasteToSpawn);
                }
            }
        }

        /// <summary>
        /// Work seconds of gardeners with running contracts are summed and turned into a plant
        /// budget. For example, two gardeners with 600 seconds each give 20 minutes, and a rate of
        /// 0.5 gives 10 plants. The returned count is this budget, not the number actually watered.
        /// </summary>
        int SimulateWorkGardeners(IEnumerable<Core.Game.Entities.GameEntity> employeeEntities)
        {
            var totalWorkSeconds = 0;
            var totalActivePlantSeconds = 0;
            var gardenerEntities = employeeEntities.Where(each => each.GetModule<Modules.Employees.EmployeeDataProvider>().Template.EmployeeType == Modules.Employees.EmployeeType.Gardener);
            foreach (var entity in gardenerEntities)
            {
                var employeeTeam = _employeeManager.EmployeeTeams.FirstOrDefault(each => each.Id == entity.GetModule<Modules.Employees.EmployeeDataProvider>().Data.EmployeeTeamId);

                if (employeeTeam.ContractTime.DateTime > _parkState.LastSimUpdateWithDiff)
                {
                    totalWorkSeconds += Math.Min(GetSafeSeconds(employeeTeam.ContractTime.DateTime.Subtract(_parkState.LastSimUpdateWithDiff).TotalSeconds), _absentSeconds);
                }
            }

            var plantEntities = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS).Where(each => each.GetModule<DecorationDataProvider>().DecorationType == DecorationType.PLANT);
            if (plantEntities.Any() && gardenerEntities.Any())
            { 
                var totalWorkMinutes = ((float)totalWorkSeconds) / 60;
                var waterPlantsPerMinute = Const.Get("simulation_water_plants_per_minute");
                var plantsToWater = Mathf.Floor(totalWorkMinutes * waterPlantsPerMinute);
                totalActivePlantSeconds = (int)plantsToWater;

                Stack<int> waterXpCollectedBeforeSplit = new Stack<int>();

                // no synced variant
                bool foundSomethingToWater = true;
                // Passes over the plants repeat until the budget is used up or a whole pass finds
                // no plant whose water time is past. Each plant watered pushes its template's
                // water XP.
                while (plantsToWater > 0 && foundSomethingToWater != false)
                {
                    foundSomethingToWater = false;
                    foreach (var entity in plantEntities)
                    {
                        if (plantsToWater <= 0) break;     // stop looking, an assign xp

                        var decorationModule = entity.GetModule<DecorationDataProvider>();
                        if (decorationModule.Data.WaterTime.isPast() ) 
                        {
                            decorationModule.Data.WaterTime.Add(decorationModule.Template.WaterDuration);
                            waterXpCollectedBeforeSplit.Push(decorationModule.Template.WaterXp);

                            foundSomethingToWater = true;  // signal the outer loop to keep going
                            plantsToWater--;
                        }
                    }
                }

                // XP is handed out round-robin, one popped value per gardener per pass, so 5
                // entries over 2 gardeners give 3 and 2.
                while (waterXpCollectedBeforeSplit.Count > 0)
                {
                    foreach (var entity in gardenerEntities)
                    {
                        if (waterXpCollectedBeforeSplit.Count <= 0) break;

                        var gardener = entity.GetModule<Modules.Employees.EmployeeDataProvider>();
                        _employeeManager.UpdateWorkLog(gardener.Data, Modules.Employees.EmployeeWorkType.Water, waterXpCollectedBeforeSplit.Pop());
                    }
                }
            }
            return totalActivePlantSeconds;
        }

        /// <summary>
        /// Zookeepers whose contract runs past LastSimUpdate simulate the smaller of their
        /// remaining contract time in whole minutes and the absence.
        /// </summary>
        void SimulateWorkZookeepers(IEnumerable<Core.Game.Entities.GameEntity> employeeEntities)
        {
            var zookeepers = employeeEntities.Where(each => each.GetModule<Modules.Employees.EmployeeDataProvider>().Template.EmployeeType == Modules.Employees.EmployeeType.Zookeeper);
            foreach (var zookeeper in zookeepers)
            {
                var employeeTeam = _employeeManager.EmployeeTeams.FirstOrDefault(each => each.Id == zookeeper.GetModule<Modules.Employees.EmployeeDataProvider>().Data.EmployeeTeamId);
                ZookeeperModule zookeeperModule = zookeeper.GetModule<ZookeeperModule>();
                if (employeeTeam.ContractTime.DateTime > _parkState.LastSimUpdate)
                {
                    var offlineTimeSpan = employeeTeam.ContractTime.DateTime.Subtract(_parkState.LastSimUpdate);
                    zookeeperModule.SimulateWork(Math.Min((GetSafeSeconds(offlineTimeSpan.TotalSeconds)), _absentSeconds), offlineTimeSpan.TotalSeconds < 0, _employeeManager);
                }
            }
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);

            if (result.data != null)
            {
                var response = new ParkSimulationResponse();
                // The reply data is written out as compact JSON and read back into a typed
                // response.
                var sim_result_data = result.data.ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[0]);
                GalsaNia.Core.WebServices.RemoteServices.Converter.PopulateObject(response, sim_result_data, false);
          
                if (response.DayChanged)
                {
                    _statistics.IncrementStat("days_played", 1);
                }
                _messageBus.Publish(new ParkBackendSimulationMessage(this, response));
            }
        }

        /// <summary>
        /// absent_seconds is the whole-minute value, and new_sim_update is LastSimUpdate as Unix
        /// time.
        /// </summary>
        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("absent_seconds", _absentSeconds);
            data.Add("visitors", _currentVisitors);
            data.Add("spawned_waste", _wasteToSpawn);
            data.Add("total_waste_to_distribute", _totalWasteToDistribute);
            data.Add("total_watered_plants", _wateredPlants);
            data.Add("new_sim_update", DateUtils.ToUnixTime(_parkState.LastSimUpdate));
        }
    }
}
