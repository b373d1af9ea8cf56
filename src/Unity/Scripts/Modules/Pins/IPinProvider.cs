using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Pins
{
	/// <summary>
	/// Interface for Pin providers
	/// </summary>
	public interface IPinProvider
	{
        /// <summary>
        /// Handles an on click event
        /// </summary>
		void PinClicked(PinConfig config);

        /// <summary>
        /// Gets the offset in x direction
        /// </summary>
		float GetOffsetX();

        /// <summary>
        /// Gets the offset in y direction
        /// </summary>
        float GetOffsetY();

        /// <summary>
        /// Gets the world position of the pin
        /// </summary>
        Vector3 GetPinPosition();

        /// <summary>
        /// Hides the pin that is releated to the config
        /// </summary>
        /// <param name="config">The config</param>
        void HidePin(PinConfig config);
    }
}
