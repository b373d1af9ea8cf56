using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Modules.Support
{
    /// <summary>
    /// Service fetching the rewards support grants the user (SupportManager).
    /// </summary>
    public interface ISupportManager : IInitializable
    {
    }
}
