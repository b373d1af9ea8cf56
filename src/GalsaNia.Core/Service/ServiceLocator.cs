namespace GalsaNia.Core.Service
{
    /// <summary>
    /// The application-wide service locator, set up by the bootstrap.
    /// </summary>
    public static class ServiceLocator
    {
        public static IServiceLocator Instance { get; set; }
    }
}
