using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames
{
    /// <summary>
    /// Interface for minigames.
    /// </summary>
    public interface IMinigame
    {
        /// <summary>
        /// Occurs when [progress changed].
        /// </summary>
        event MinigameProgressChanged OnProgressChanged;

        /// <summary>
        /// The minigame type
        /// </summary>
        MinigameType Type { get; }

        /// <summary>
        /// Current Progress of the current minigame
        /// </summary>
        int JobsDone { get; }

        /// <summary>
        /// Total number of jobs for the current minigame
        /// </summary>
        int TotalJobs { get; }

        /// <summary>
        /// Validates a set of conditions if the minigame can start
        /// </summary>
        /// <returns> A bool value indicating whether the minigame can start or not</returns>
        bool ValidateConditions();

        /// <summary>
        /// Starts the minigame.
        /// </summary>
        /// <param name="host">The minigames rewards to assign to the specific instance.</param>
        void Start(IMinigameHost host);

        /// <summary>
        /// Triggers the accelerate.
        /// </summary>
        void Accelerate();

        /// <summary>
        /// Cleanups this minigame.
        /// </summary>
        void Cleanup();

        /// <summary>
        /// Search's the minigame for new points
        /// </summary>
        void FindNext();

        /// <summary>
        /// Where exactly the minigame step is, that triggered the most recent progress change
        /// </summary>
        Vector3 ProgressEffectTarget { get; set; }
    }
}
