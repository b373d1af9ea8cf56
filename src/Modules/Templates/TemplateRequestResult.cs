/*
 * A list of JSON tokens, one per uncached template request, indexed in send order.
 */
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Templates
{
    public class TemplateRequestResult : System.Collections.Generic.List<JToken>
    {
        public TemplateRequestResult(){}
    }
}
