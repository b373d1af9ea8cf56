using Newtonsoft.Json.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Templates
{
    public class TemplateRequestResult : System.Collections.Generic.List<JToken>
    {
        public TemplateRequestResult(){}
    }
}
