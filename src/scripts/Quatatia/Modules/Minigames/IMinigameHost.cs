using System;
namespace GalsaNia.Quatatia.Modules.Minigames
{
    /// <summary>
    /// A minigame host interface.
    /// </summary>
    public interface IMinigameHost
    {
        /// <summary>
        /// Accelerates the specified on accelerate confirmed.
        /// </summary>
        /// <param name="onAccelerateConfirmed">The on accelerate confirmed.</param>
        void Accelerate(Action onAccelerateConfirmed);
    }
}
