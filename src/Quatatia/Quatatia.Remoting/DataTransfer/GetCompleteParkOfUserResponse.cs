/*
 * Response wrapper for a complete park; VOParkConverter reads its park property instead of default
 * deserialization.
 */
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetCompleteParkOfUserResponse
    {
        public GetCompleteParkOfUserResponse()
        {

        }

        [Newtonsoft.Json.JsonConverter(typeof(VOParkConverter))]
        public VOPark park { get; set; }
    }
}
