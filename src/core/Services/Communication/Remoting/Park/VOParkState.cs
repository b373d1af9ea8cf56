/*
 * Visitor statistics for the park given by park_id: total, maximum, current count and current
 * visitors split by mood, read from JSON fields named like the fields.
 */
namespace GalsaNia.Quatatia.WebServices
{
    public class GetForeignParkStateResponse
    {
        public int park_id;

        public int visitors_total;
        public int visitors_max;

        public int visitors_current;
        public int visitors_very_happy;
        public int visitors_happy;
        public int visitors_neutral;
        public int visitors_sad;
        public int visitors_angry;

        public GetForeignParkStateResponse()
        {
        }
    }
}
