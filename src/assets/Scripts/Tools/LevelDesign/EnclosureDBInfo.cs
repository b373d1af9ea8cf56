/*
 * Adds the enclosure's animal id, animal count, and play, food and care values to the placement
 * record.
 */
using GalsaNia.Scripts.Tools;

namespace GalsaNia.Scripts.Tools.LevelDesign
{
    public class EnclosureDBInfo : DBInfo
    {
        public string animal_id { get; set; }

        public int animal_amount { get; set; }

        public int play { get; set; }

        public int food { get; set; }

        public int care { get; set; }
    }
}
