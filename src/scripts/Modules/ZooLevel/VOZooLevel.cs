/*
 * Holds a zoo level number and looks up its display name under the localization key "zoo_level_"
 * plus the level.
 */
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.ZooLevel {
    public class VOZooLevel
    {
        public int Level { get; set; }

        public string GetNameTranslation()
        {
            return GetNameTranslation(Level);
        }

        public static string GetNameTranslation(int level)
        {
            return Loca.Get("zoo_level_" + level);
        }
    }
}
