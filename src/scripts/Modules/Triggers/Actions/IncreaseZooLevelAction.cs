/*
 * Trigger action that sets the zoo level through IZooLevelManager to the integer read from the
 * JSON key new_zoo_level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.ZooLevel;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    [Description("Changes the zoo level to the given level. This does NOT check whether the old level was higher and also may skip levels.")]
    public class IncreaseZooLevelAction : VOAction, IChangeZooLevelAction
    {
        [JsonProperty("new_zoo_level")]
        public int NewZooLevel { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            // ZooLevelManager stores the value as given, so lower, equal or negative levels are
            // accepted.
            ServiceLocator.Instance.GetService<IZooLevelManager>().ChangeZooLevel(NewZooLevel);
        }
    }
}
