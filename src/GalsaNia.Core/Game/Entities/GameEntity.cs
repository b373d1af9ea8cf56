using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalsaNia.Core.Game.Entities.Modules;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// Everything in the park is a GameEntity: an id, a state, a spatial module (where it is), a render module
    /// (how it is shown) and any number of modules giving it behaviour. Modules are looked up by their class or
    /// by any interface or base class they have; modules that are IGameEntityStateListener hear the state changes.
    /// </summary>
    public class GameEntity : IDisposable
    {
        private static long _lastId;

        private readonly List<object> _modules = new List<object>();
        private GameEntityState _currentState = GameEntityState.Created;
        private ISpatialModule _spatial;
        private IRenderModule _renderer;

        public GameEntity()
        {
            Id = Interlocked.Increment(ref _lastId);
        }

        /// <summary>Unique within the running program.</summary>
        public long Id { get; private set; }

        /// <summary>The kind of entity, from its ITemplateNameProviderModule ("unknown" if it names none).</summary>
        public GameEntityType Type
        {
            get
            {
                var provider = GetModule<ITemplateNameProviderModule>();
                return provider == null || provider.GameEntityType == null ? GameEntityType.UNKNOWN : provider.GameEntityType;
            }
        }

        /// <summary>The entity manager the entity was added to.</summary>
        public IEntityManager EntityManager { get; set; }

        public ISpatialModule Spatial
        {
            get { return _spatial; }
            set { _spatial = (ISpatialModule)ReplaceModule(_spatial, value); }
        }

        public IRenderModule Renderer
        {
            get { return _renderer; }
            set { _renderer = (IRenderModule)ReplaceModule(_renderer, value); }
        }

        public GameEntityState CurrentState
        {
            get { return _currentState; }
            set
            {
                if (_currentState == value)
                {
                    return;
                }
                var oldState = _currentState;
                _currentState = value;
                foreach (var listener in GetModules<IGameEntityStateListener>().ToList())
                {
                    listener.OnEntityStateChanged(oldState, value);
                }
            }
        }

        /// <summary>Adds a module; an IGameEntityModule gets this entity as its Owner.</summary>
        public void AddModule(object module)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }
            if (_modules.Contains(module))
            {
                return;
            }
            _modules.Add(module);
            var entityModule = module as IGameEntityModule;
            if (entityModule != null && entityModule.Owner != this)
            {
                entityModule.Owner = this;
            }
        }

        /// <summary>The first module that is a T (class, base class or interface), or null.</summary>
        public T GetModule<T>()
        {
            T module;
            HasModule(out module);
            return module;
        }

        /// <summary>Every module that is a T, in the order they were added.</summary>
        public IEnumerable<T> GetModules<T>()
        {
            return _modules.OfType<T>().ToList();
        }

        public bool HasModule<T>()
        {
            T module;
            return HasModule(out module);
        }

        /// <summary>Whether there is a module that is a T; if so it is given out.</summary>
        public bool HasModule<T>(out T module)
        {
            for (int i = 0; i < _modules.Count; i++)
            {
                if (_modules[i] is T)
                {
                    module = (T)_modules[i];
                    return true;
                }
            }
            module = default(T);
            return false;
        }

        /// <summary>Whether the entity was disposed (it left the park).</summary>
        public bool Disposed { get; private set; }

        /// <summary>Disposes the modules that are IDisposable, then takes the entity from those (Owner null: a disposed
        /// agent stops advancing); done when the entity leaves the park. The other modules keep their Owner, as the
        /// code still holding them may ask them within the same frame (the net's drag move asks the animal it has
        /// just caught whether it may drop there; Unity destroys the animal's object only at the frame's end).</summary>
        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }
            Disposed = true;
            foreach (var module in _modules.OfType<IDisposable>().ToList())
            {
                module.Dispose();
            }
            foreach (var module in _modules.OfType<IDisposable>().OfType<IGameEntityModule>().ToList())
            {
                module.Owner = null;
            }
        }

        public override string ToString()
        {
            var provider = GetModule<ITemplateNameProviderModule>();
            return "GameEntity(" + Id + (provider == null ? string.Empty : ", " + provider.GameEntityType + "/" + provider.TemplateName) + ")";
        }

        private object ReplaceModule(object oldModule, object newModule)
        {
            if (oldModule != null)
            {
                _modules.Remove(oldModule);
            }
            if (newModule != null)
            {
                AddModule(newModule);
            }
            return newModule;
        }
    }
}
