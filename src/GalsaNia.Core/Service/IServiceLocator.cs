using System;

namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Gives the application's services by type (and optional name) and builds objects by constructor injection.
    /// </summary>
    public interface IServiceLocator
    {
        T GetService<T>(string name = null);

        object GetService(Type type, string name = null);

        T BuildInstance<T>();

        object BuildInstance(Type type);
    }
}
