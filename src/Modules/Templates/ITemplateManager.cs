/*
 * Accepts template requesters, and each requester supplies an ITemplateRequest.
 */
namespace GalsaNia.Quatatia.Modules.Templates {
    public interface ITemplateManager {
        void RegisterTemplateProvider(ITemplateRequester requester);
    }
}
