using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetCompleteParkOfUserResponse
    {
        public GetCompleteParkOfUserResponse()
        {

        }

        public VOPark park { get; set; }
    }
}
