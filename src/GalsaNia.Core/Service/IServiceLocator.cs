using System;

namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Gives the application's services by type (and optional name), takes registrations and builds objects
    /// by constructor injection.
    /// </summary>
    public interface IServiceLocator
    {
        T GetService<T>(string name = null);

        object GetService(Type type, string name = null);

        T BuildInstance<T>();

        object BuildInstance(Type type);

        void RegisterSingleton<TService, TImpl>(string name = null, TImpl instance = null) where TImpl : class, TService;

        void RegisterPerRequest<TService, TImpl>(string name = null) where TImpl : TService;

        void RegisterAlias<TAlias, TService>(string name = null);

        void RegisterInstance<TService>(string name, TService instance);
    }
}
