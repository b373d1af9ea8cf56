/*
 * Request and response records for localization. A single entry is looked up by hash and comes
 * back as that hash with its value. The table call returns the whole table in Loca, and its
 * request has no members.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetLocalizationRequest
    {
        public GetLocalizationRequest()
        {

        }

        public string hash { get; set; }
    }

    public class GetLocalizationResponse
    {
        public GetLocalizationResponse()
        {
        }

        public string hash { get; set; }
        public string value { get; set; }
    }

    public class GetLocalizationTableRequest
    {
    }

    [System.Serializable]
    public class GetLocalizationTableResponse
    {
        public GetLocalizationTableResponse()
        {
        }

        public AnnoyingIosHashtable Loca { get; set; }
    }
}
