/*
 * Per-visitor income and waste rates plus waste amounts for the park state, all floats with public
 * setters.
 */
namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class ParkStateData
    {
        public ParkStateData()
        {

        }

        public float TicketOfficeIncreasePerVisitor { get; set; }
        public float BasePurchaseIncreasePerVisitor { get; set; }
        public float WasteIncreasePerVisitor { get; set; }
        public float WasteToSpawn { get; set; }
        public float NewPendingWaste { get; set; }
    }
}
