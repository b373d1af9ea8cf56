/*
 * Maps each desire type to the name of the icon used to show it. The lookup is keyed by the enum's
 * integer value.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Visitors.Desires
{
    public static class VisitorDesireTypeExtensions
    {
        private static Dictionary<int, string> _iconNames = new Dictionary<int, string>() {
            {(int)VisitorDesireType.Animals,"icon_desire_animals"},
            {(int)VisitorDesireType.Decorations,"icon_desire_decorations"},
            {(int)VisitorDesireType.Stores,"icon_desire_stores"},
            {(int)VisitorDesireType.Toilets,"icon_desire_toilets"}
        };

        public static string GetIconName(this VisitorDesireType type)
        {
            // The indexer throws KeyNotFoundException for any desire type that has no entry in the
            // table above.
            return _iconNames[(int)type];
        }
    }
}
