using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Visitors.Desires
{
    public static class VisitorDesireTypeExtensions
    {
        private static Dictionary<int, string> _iconNames = new Dictionary<int, string>() {
            {(int)VisitorDesireType.VDT_ANIMAL,"icon_desire_animals"},
            {(int)VisitorDesireType.VDT_DECORATION,"icon_desire_decorations"},
            {(int)VisitorDesireType.VDT_SHOP,"icon_desire_stores"},
            {(int)VisitorDesireType.VDT_TOILET,"icon_desire_toilets"}
        };

        public static string GetIconName(this VisitorDesireType type)
        {
            return _iconNames[(int)type];
        }
    }
}
