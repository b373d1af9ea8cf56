/*
 * Estimates how much waste a garbage employee clears while the player is away, logs that work and
 * its XP with the employee manager, and returns the waste still left to spawn.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Modules
{
    public class GarbageManModule : IGameEntityModule
    {
        #region Implementation of IGameEntityModule

        public GameEntity Owner { get; set; }

        #endregion

        public float SimulateWork(int absentSeconds, float wasteToSpawn)
        {
            // Zero or negative waste returns 0 at once, and no work is logged.
            if(wasteToSpawn <= 0)
            {
                return 0;
            }

            // Integer division truncates before the float conversion, so 119 seconds counts as 1
            // minute.
            float minAbsentMinutes = absentSeconds / 60;
            var employeeDataProvider = Owner.GetModule<EmployeeDataProvider>();
            var mustCollectPerMinute = Const.Get("simulation_collect_waste_per_minute");
            var maxCollectedWasteForPeriod = Mathf.Min(Mathf.Floor(minAbsentMinutes * mustCollectPerMinute), wasteToSpawn);
            // Waste counts in units of 100 per item. For example, 10 minutes at a rate of 50 gives
            // 500, which is capped at 350 waste to spawn and yields 3 items.
            var maxCollectedWasteItemCountForPeriod = Mathf.FloorToInt(maxCollectedWasteForPeriod / 100f);

            var employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            var xpPerCollectedWaste = (int)Const.Get("xp_per_collected_waste");
            employeeManager.UpdateWorkLog(employeeDataProvider.Data, EmployeeWorkType.Waste, xpPerCollectedWaste * maxCollectedWasteItemCountForPeriod, maxCollectedWasteItemCountForPeriod);

            // Only whole items are subtracted, so the 350 example returns 50.
            wasteToSpawn -= maxCollectedWasteItemCountForPeriod * 100f;
            return wasteToSpawn;
        }
    }
}
