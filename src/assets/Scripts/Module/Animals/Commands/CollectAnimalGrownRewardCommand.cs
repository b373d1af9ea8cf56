/*
 * Grants the player experience once a grown animal's reward is collected, and marks that reward as
 * granted. The amount is built from the template popularity and the animal level, each weighted by
 * a constant.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Animals.Commands
{
    public class CollectAnimalGrownRewardCommand : AbstractCommand
    {
        private AnimalDataProvider _animal;

        public CollectAnimalGrownRewardCommand(AnimalDataProvider animal)
        {
            _animal = animal;
        }

        public override string CommandName => "collectAnimalGrownReward";

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("id", _animal.Id);
        }

        protected override void ExecuteCommand()
        {
            // Weighted sum, then floored: for example, popularity 10 × factor 2 + level 3 × factor
            // 1.5 = 24.5, which grants 24 XP.
            int reward = (int)Math.Floor(_animal.Template.Popularity * Const.Get("animal_growth_popularity_xp_factor")
                         + _animal.Data.Level * Const.Get("animal_growth_level_xp_factor"));
            ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(reward, _animal.Owner.Spatial.Cell.ToWorldPos(), true, false);
            // AdultRewardGranted is set after granting. CreateAnimalInEnclosureCommand starts it
            // at true for adults and false for babies.
            _animal.Data.AdultRewardGranted = true;
        }
    }
}
