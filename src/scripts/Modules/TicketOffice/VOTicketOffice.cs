/*
 * Ticket office state from JSON: money as a float, which holds fractional income, and the cap as
 * an int.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.TicketOffice
{
    public class VOTicketOffice
    {
        public VOTicketOffice() { }

        [JsonProperty("money")]
        public float Money { get; set; }

        [JsonProperty("max_money")] 
        public int MaxMoney { get; set; }
    }
}
