/*
 * Remote calls for the "templates" service. GetTemplates prepares a message from the request list
 * and queues it. The reply reaches subscribers of getTemplates.OnComplete as a
 * TemplateRequestResult.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.WebServices;


namespace GalsaNia.Quatatia.Modules.Templates
{
    public class TemplateService : BaseService
    {
        /// <summary>
        /// This is public so TemplateManager can attach to its OnComplete event.
        /// </summary>
        public UpJsonCall<TemplateRequestResult> getTemplates;

        public TemplateService(IRemoteServices remoting) : base(remoting, "templates")
        {
            getTemplates = new UpJsonCall<TemplateRequestResult>(this, "getTemplates");
        }

        public void GetTemplates(List<ITemplateRequest> requests)
        {
            var message = RemoteServices.CreateMessage();
            getTemplates.PrepareMessage(message, requests);
            RemoteServices.QueueMessage(getTemplates, message);
        }
    }
}
