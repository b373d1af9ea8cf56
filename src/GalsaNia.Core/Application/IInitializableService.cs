namespace GalsaNia.Core.Application
{
    /// <summary>
    /// An initializable service that may depend on other initializables: it is only initialized once they are.
    /// </summary>
    public interface IInitializableService : IInitializable
    {
        bool IsInitializedSelf { get; }

        bool DependenciesInitialized { get; }
    }
}
