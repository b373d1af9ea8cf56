/*
 * Per-user enclosure product state stored as JSON; Matches compares its completion flag and cell
 * layout.
 */
using System.Linq;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo
{
    public class EnclosureUserProductInfo : BaseUserProductInfo
    {
        [JsonProperty("completed")]
        public bool Completed { get; set; }

        [JsonProperty("cells")]
        public byte[] Cells { get; set; }

        public int Extensions { get; set; }

        public int Space { get; set; }

        public override bool Matches(IUserProductInfo other)
        {
            if (!base.Matches(other))
            {
                return false;
            }

            var o = other as EnclosureUserProductInfo;

            // Cells match when they are the same reference, including both null, or equal element
            // by element; Extensions and Space are not compared.
            return o.Completed == Completed &&
                (o.Cells == Cells || (o.Cells != null && Cells != null && o.Cells.SequenceEqual(Cells)));
        }

        public override uint GetModifiedSellPrice(uint price)
        {
            return price;
        }
    }
}
