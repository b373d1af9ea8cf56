/*
 * Supplies an ITemplateRequest; ITemplateManager takes requesters of this kind.
 */
namespace GalsaNia.Quatatia.Modules.Templates {
    public interface ITemplateRequester {
        ITemplateRequest GetRequest();
    }
}
