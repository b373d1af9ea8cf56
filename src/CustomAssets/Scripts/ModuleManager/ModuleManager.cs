using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alvario.Modules.Core {
  /// <summary>
  /// Holds one module per key. The key is the generic type T, not the runtime type of the instance.
  /// </summary>
  public static class ModuleManager {
    private static readonly Dictionary<Type, IModule> Modules = new Dictionary<Type, IModule>();

    /// <summary>
    /// Registers the given module.
    /// </summary>
    /// <typeparam name="T">IModule</typeparam>
    /// <param name="module">Module.</param>
    /// <returns>The module.</returns>
    public static T RegisterModule<T>(T module) where T : IModule {
      // Add throws if T is already registered. The catch only logs and still returns the passed
      // module, without calling OnRegister on it. If OnRegister throws, the module stays
      // registered.
      try {
        Modules.Add(typeof(T), module);
        module.OnRegister();
      }
      catch (Exception e) {
        Debug.LogWarning("Module cannot be registered! " + e);
      }

      return module;
    }

    /// <summary>
    /// Registers a new module of the given type.
    /// </summary>
    /// <typeparam name="T">IModule</typeparam>
    /// <returns>The module.</returns>
    public static T RegisterModule<T>() where T : IModule {
      Type t = typeof(T);

      // Check if module is already registered
      if (Modules.ContainsKey(t)) {
        Debug.LogWarning("[Modules] - Module " + t.Name + " already registered!");
        return (T)Modules[t];
      }

      // Check if the module is already available in the scene
      if (t.IsSubclassOf(typeof(MonoBehaviour))) {
        // Reuses an instance already in a loaded scene instead of creating a second one.
        UnityEngine.Object m = UnityEngine.Object.FindObjectOfType(t);
        if (m != null) {
          var modu = ((MonoBehaviour)m).GetComponent<T>();
          Modules.Add(typeof(T), modu);
          modu.OnRegister();
          return modu;
        }

        // Put modules into MODULES obj
        Scene activeScene = SceneManager.GetActiveScene();
        // When the active scene is loaded, only its root objects are searched for "MODULES".
        // Otherwise GameObject.Find is used.
        var moduleObj = activeScene.isLoaded
            ? activeScene.GetRootGameObjects().FirstOrDefault(IsModulesRoot<T>)
            : GameObject.Find("MODULES");
        if (moduleObj == null)
          moduleObj = new GameObject("MODULES");

        // Create new module game object
        var newObj = moduleObj.AddComponent(t) as IModule;
        Modules.Add(typeof(T), newObj);
        newObj.OnRegister();
        return (T)newObj;
      }

      // Create new module if its not a monobehaviour script
      var ne = Activator.CreateInstance<T>();
      Modules.Add(typeof(T), ne);
      ne.OnRegister();
      return ne;
    }

    /// <summary>
    /// Gets the module of the given type.
    /// </summary>
    /// <typeparam name="T">IModule</typeparam>
    /// <returns>The module.</returns>
    public static T GetModule<T>() where T : IModule {
      try {
				IModule module;
				// An unregistered type leaves module null, so the result is default(T).
				Modules.TryGetValue(typeof(T), out module);
				return (T)module;
      }
      catch (Exception) {
        throw;
      }
    }

    /// <summary>
    /// Unregisters the module of the given type.
    /// </summary>
    /// <typeparam name="T">IModule</typeparam>
    public static void UnregisterModule<T>() where T : IModule {
	    if (Modules.TryGetValue(typeof(T), out IModule module)) {
		    module.Dispose();
		    Modules.Remove(typeof(T));
	    }
    }

    /// <summary>
    /// Unregisters all modules.
    /// </summary>
    public static void UnregisterAllModules() {
      Type[] moduleTypes = Modules.Keys.ToArray();

      // Disposes in reverse key order. Dictionary enumeration order is not specified, so this need
      // not be the reverse of registration order.
      for (int i = moduleTypes.Length - 1; i >= 0; i--) {
        Modules[moduleTypes[i]].Dispose();
        Modules.Remove(moduleTypes[i]);
      }

      Modules.Clear();
    }

    /// <summary>
    /// Calls the callbacks on all modules when the game data are ready.
    /// </summary>
    public static void OnFinishLoading() {
      // Registering or unregistering a module inside OnGameInitialized changes the dictionary
      // mid-enumeration and throws.
      foreach (KeyValuePair<Type, IModule> kvp in Modules) {
        kvp.Value.OnGameInitialized();
      }
    }

    private static bool IsModulesRoot<T>(GameObject g) where T : IModule {
      return g.name == "MODULES";
    }
  }
}
