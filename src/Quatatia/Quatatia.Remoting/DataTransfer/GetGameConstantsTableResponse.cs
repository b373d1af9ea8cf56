/*
 * Request type with no members, so it serializes as an empty JSON object.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetGameConstantsTableRequest
    {
    }
}
