using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Pins
{
    /// <summary>
    /// Interface for providing progress for the progress pin
    /// </summary>
    public interface IPinProgressProvider
    {
        /// <summary>
        /// Gets the current progress amount of the progress pin
        /// </summary>
        /// <value>
        /// The current progress amount.
        /// </value>
        int CurrentProgressAmount { get; }

        /// <summary>
        /// Gets the maximum of the progress pin
        /// </summary>
        /// <value>
        /// The maximum progress amount.
        /// </value>
        int MaxProgressAmount { get; }

        /// <summary>
        /// Gets a value indicating whether the progress should be animated when updated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [animate progress]; otherwise, <c>false</c>.
        /// </value>
        bool AnimateProgress { get; }

        /// <summary>
        /// Gets the finish time of the progress
        /// </summary>
        /// <value>
        /// The finish time.
        /// </value>
        EpochTime FinishTime { get; }
    }
}
