using System;

namespace Alvario.Modules.Core
{
    /// <summary>
    /// A module of the SDK, kept by the ModuleManager.
    /// </summary>
    public interface IModule : IDisposable
    {
        /// <summary>
        /// Called when the module gets registered in the ModuleManager.
        /// </summary>
        void OnRegister();

        /// <summary>
        /// Called when the game data are ready.
        /// </summary>
        void OnGameInitialized();
    }
}
