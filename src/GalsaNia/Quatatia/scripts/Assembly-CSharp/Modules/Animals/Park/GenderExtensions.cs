/*
 * Maps a gender to icon names and to its opposite gender; any value other than Female is treated
 * as male.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    public static class GenderExtensions
    {
        public static string GetBigIcon(this Gender gender)
        {
            if (gender == Gender.Female)
            {
                return "icon_female_big";
            }
            return "icon_male_big";
        }

        public static string GetBrownIcon(this Gender gender)
        {
            if (gender == Gender.Female)
            {
                return "icon_women";
            }
            return "icon_men";
        }

        public static string GetSmallIcon(this Gender gender)
        {
            if (gender == Gender.Female)
            {
                return "icon_female_small";
            }
            return "icon_male_small";
        }

        public static Gender Opposite(this Gender gender)
        {
            if (gender == Gender.Female)
            {
                return Gender.Male;
            }
            // Every value other than Female, including Male, maps to Female.
            return Gender.Female;
        }
    }
}
