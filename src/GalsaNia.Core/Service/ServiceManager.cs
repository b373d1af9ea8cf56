/*
 * Keeps the program's services, keyed by type and optional name, and builds them when asked. Each
 * registration is a singleton (built once or handed over ready), a per-request service (built on
 * every request) or an alias that forwards to another type's registration. GetService finds a
 * registration and resolves it by its lifetime, and any building goes through Create, which uses
 * constructor injection and resolves each parameter through GetService again. LoadServices should
 * run once all registrations are in, because it builds the singletons in registration order and
 * turns on immediate activation of instances handed over later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace GalsaNia.Core.Service
{
    /// <summary>
    /// The service locator: services are registered by type (and optional name) as singletons (built once,
    /// or handed over ready), per-request services (built on every request), aliases of another registration
    /// or ready instances. Objects are built by constructor injection: the constructor with the most parameters
    /// that can all be resolved from the registrations is called with them (a component, which has no constructor to
    /// call, is added to a new game object). <see cref="Activated"/> is raised
    /// once for each object the locator builds or is handed.
    /// </summary>
    public class ServiceManager : IServiceLocator
    {
        private enum Lifetime
        {
            Singleton,
            PerRequest,
            Alias
        }

        /// <summary>
        /// HasInstance is kept apart from Instance so that RegisterInstance with a null instance
        /// still counts as handed over: it resolves to null and nothing gets built.
        /// </summary>
        private sealed class Registration
        {
            public Type ServiceType;
            public string Name;
            public Lifetime Lifetime;
            public Type ImplementationType;
            public Type AliasTarget;
            public object Instance;
            public bool HasInstance;
        }

        /// <summary>
        /// Only one registration is kept per (type, name) pair; a later one replaces the earlier.
        /// </summary>
        private readonly Dictionary<(Type, string), Registration> _registrations = new Dictionary<(Type, string), Registration>();
        /// <summary>
        /// Registration order, used by LoadServices and by the unnamed lookup in Find; a replaced
        /// registration keeps its first position.
        /// </summary>
        private readonly List<Registration> _order = new List<Registration>();
        /// <summary>
        /// Compares by reference, so two equal but distinct objects are each activated once, and
        /// the same singleton is never activated twice.
        /// </summary>
        private readonly HashSet<object> _activated = new HashSet<object>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// The types now under construction, innermost last, used to detect cycles and to name them
        /// in the error.
        /// </summary>
        private readonly List<Type> _building = new List<Type>();
        /// <summary>
        /// Set by LoadServices; until then, handed instances are activated only when first
        /// resolved.
        /// </summary>
        private bool _loaded;

        /// <summary>
        /// Raised once for every object the locator creates or is handed, when it comes into use.
        /// </summary>
        public event Action<object> Activated;

        public void RegisterSingleton<TService, TImpl>(string name = null, TImpl instance = null) where TImpl : class, TService
        {
            Registration existing;
            // Registering the same singleton implementation again without an instance keeps the
            // existing registration, including any instance already built.
            if (instance == null && _registrations.TryGetValue((typeof(TService), name), out existing)
                && existing.Lifetime == Lifetime.Singleton && existing.ImplementationType == typeof(TImpl))
            {
                return;
            }
            Register(new Registration
            {
                ServiceType = typeof(TService),
                Name = name,
                Lifetime = Lifetime.Singleton,
                ImplementationType = typeof(TImpl),
                Instance = instance,
                HasInstance = instance != null
            });
        }

        public void RegisterPerRequest<TService, TImpl>(string name = null) where TImpl : TService
        {
            Register(new Registration
            {
                ServiceType = typeof(TService),
                Name = name,
                Lifetime = Lifetime.PerRequest,
                ImplementationType = typeof(TImpl)
            });
        }

        /// <summary>
        /// Makes <typeparamref name="TAlias"/> give the service registered as <typeparamref name="TService"/>.
        /// </summary>
        public void RegisterAlias<TAlias, TService>(string name = null)
        {
            Register(new Registration
            {
                ServiceType = typeof(TAlias),
                Name = name,
                Lifetime = Lifetime.Alias,
                AliasTarget = typeof(TService)
            });
        }

        public void RegisterInstance<TService>(string name, TService instance)
        {
            Register(new Registration
            {
                ServiceType = typeof(TService),
                Name = name,
                Lifetime = Lifetime.Singleton,
                ImplementationType = instance != null ? instance.GetType() : typeof(TService),
                Instance = instance,
                HasInstance = true
            });
        }

        /// <summary>
        /// Builds every registered singleton not built yet (and activates the handed instances); an instance handed
        /// over later is activated at once.
        /// </summary>
        public void LoadServices()
        {
            _loaded = true;
            // Count is read again on each pass, so singletons registered by an Activated handler
            // during the loop are built as well; aliases and per-request services are skipped.
            for (int i = 0; i < _order.Count; i++)
            {
                if (_order[i].Lifetime == Lifetime.Singleton)
                {
                    Resolve(_order[i]);
                }
            }
        }

        public T GetService<T>(string name = null)
        {
            return (T)GetService(typeof(T), name);
        }

        public object GetService(Type type, string name = null)
        {
            Registration registration = Find(type, name);
            if (registration == null)
            {
                throw new InvalidOperationException("No service registered for " + type.FullName + (name != null ? " named '" + name + "'" : string.Empty));
            }
            return Resolve(registration);
        }

        public T BuildInstance<T>()
        {
            return (T)BuildInstance(typeof(T));
        }

        /// <summary>
        /// Builds a new object of the type by constructor injection (an abstract type is built as its registered implementation).
        /// </summary>
        public object BuildInstance(Type type)
        {
            // Interfaces count as abstract too. An alias registration has no ImplementationType,
            // so in that case the type stays abstract and Create throws.
            if (type.IsAbstract)
            {
                Registration registration = Find(type, null);
                if (registration != null && registration.ImplementationType != null)
                {
                    type = registration.ImplementationType;
                }
            }
            object instance = Create(type);
            RaiseActivated(instance);
            return instance;
        }

        private void Register(Registration registration)
        {
            (Type, string) key = (registration.ServiceType, registration.Name);
            Registration existing;
            if (_registrations.TryGetValue(key, out existing))
            {
                // Replacing in place keeps the order in which LoadServices builds the services.
                _order[_order.IndexOf(existing)] = registration;
            }
            else
            {
                _order.Add(registration);
            }
            _registrations[key] = registration;
            if (_loaded && registration.HasInstance)
            {
                Activate(registration.Instance);
            }
        }

        private Registration Find(Type type, string name)
        {
            Registration registration;
            if (_registrations.TryGetValue((type, name), out registration))
            {
                return registration;
            }
            // With no name, any registration of the type is accepted. For example, a service
            // registered only as ("cdn") is returned for GetService(type), and the first such
            // registration in order wins.
            if (name == null)
            {
                return _order.FirstOrDefault(r => r.ServiceType == type);
            }
            return null;
        }

        private object Resolve(Registration registration)
        {
            switch (registration.Lifetime)
            {
                case Lifetime.Alias:
                    // The alias's own name plays no part: the target is looked up without a name,
                    // and a target that is itself an alias is followed in turn.
                    return GetService(registration.AliasTarget, null);
                case Lifetime.PerRequest:
                    // Every request builds a new object, so Activated is raised for each one
                    // without passing through the reference set.
                    object instance = Create(registration.ImplementationType);
                    RaiseActivated(instance);
                    return instance;
                default:
                    // Singletons are built lazily on first resolve. Activate then raises Activated
                    // only the first time the instance is seen.
                    if (!registration.HasInstance)
                    {
                        registration.Instance = Create(registration.ImplementationType);
                        registration.HasInstance = true;
                    }
                    Activate(registration.Instance);
                    return registration.Instance;
            }
        }

        private void Activate(object instance)
        {
            // A set that already holds the instance returns false from Add, which is what skips
            // repeat activations.
            if (instance == null || !_activated.Add(instance))
            {
                return;
            }
            Action<object> activated = Activated;
            if (activated != null)
            {
                activated(instance);
            }
        }

        private void RaiseActivated(object instance)
        {
            Action<object> activated = Activated;
            if (instance != null && activated != null)
            {
                activated(instance);
            }
        }

        private object Create(Type type)
        {
            // If A needs B and B needs A, _building is [A, B] when A is asked for again, and the
            // error reads "Circular dependency: A -> B -> A".
            if (_building.Contains(type))
            {
                throw new InvalidOperationException("Circular dependency: " + string.Join(" -> ", _building.Select(t => t.Name)) + " -> " + type.Name);
            }
            if (type.IsAbstract)
            {
                throw new InvalidOperationException("Cannot build " + type.FullName + ": it is abstract and no implementation is registered");
            }
            // A component can only be created by adding it to a game object, so it gets a fresh
            // game object named after its type and no injection.
            if (typeof(UnityEngine.Component).IsAssignableFrom(type))
            {
                return new UnityEngine.GameObject(type.Name).AddComponent(type);
            }
            // The sort is stable, so constructors with the same number of parameters keep the
            // order reflection lists them in.
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length).ToArray();
            if (constructors.Length == 0)
            {
                return Activator.CreateInstance(type);
            }
            // A parameter is satisfied by any registration of its type, named or not, or by its
            // default value. For example, with ctor(IConfig, ILog) and ctor(IConfig) and only
            // IConfig registered, the one-parameter constructor is chosen.
            ConstructorInfo chosen = constructors.FirstOrDefault(c => c.GetParameters().All(p => Find(p.ParameterType, null) != null || p.HasDefaultValue));
            if (chosen == null)
            {
                // The missing services are reported from the constructor with the fewest
                // parameters.
                IEnumerable<string> missing = constructors.Last().GetParameters()
                    .Where(p => Find(p.ParameterType, null) == null && !p.HasDefaultValue)
                    .Select(p => p.ParameterType.Name);
                throw new InvalidOperationException("Cannot build " + type.FullName + ": no service registered for " + string.Join(", ", missing));
            }
            _building.Add(type);
            try
            {
                // Resolving an argument may build further services recursively, and that is why
                // this type is pushed on _building first.
                object[] arguments = chosen.GetParameters()
                    .Select(p => Find(p.ParameterType, null) != null ? GetService(p.ParameterType, null) : p.DefaultValue)
                    .ToArray();
                return chosen.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // Rethrows the constructor's own exception with its original stack trace instead
                // of the reflection wrapper. The throw after it only satisfies the compiler's flow
                // analysis.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                // Nested Create calls push and pop in last-in-first-out order, so the last entry
                // is this type. The checks above throw before the push, so they need no pop.
                _building.RemoveAt(_building.Count - 1);
            }
        }
    }
}
