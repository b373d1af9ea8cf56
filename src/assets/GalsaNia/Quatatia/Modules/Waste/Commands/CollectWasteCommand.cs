/*
 * Collects a single waste piece for the player. It plays a sound, grants the fixed per-waste XP at
 * the waste's cell and counts one in the waste_collected statistic. It then removes the waste
 * entity and reports 100 removed to the waste manager.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Waste
{
    public class CollectWasteCommand : AbstractCommand
    {
        private WasteDataProvider _waste;
        private IWasteManager _wasteManager;

        public CollectWasteCommand (WasteDataProvider waste, IWasteManager wasteManager)
        {
            _waste = waste;
            _wasteManager = wasteManager;
        }

        public override string CommandName { get { return "collectWaste"; } }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // The id comes from the waste's VOWaste record, which DropWasteCommand filled with a
            // new MongoId when spawning it.
            data.Add("instance_id", _waste.Data.Id);
        }

        protected override void ExecuteCommand()
        {
            int xpGain = (int)Const.Get("xp_per_collected_waste");

            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("remove_trash");

            ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(xpGain, _waste.Owner.Spatial.Cell.ToWorldPos(), true);
            _statistics.IncrementStat("waste_collected", 1);

            // XP and statistics above read the owner's cell before the entity is removed here.
            _waste.Owner.EntityManager.RemoveEntity(_waste.Owner);
            // 100 is the same amount DropWasteCommand passes to WasteSpawned for each piece it
            // spawns in its amount-based mode.
            _wasteManager.WasteRemoved(100);
        }
    }
}
