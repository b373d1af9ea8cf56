namespace GalsaNia.Quatatia.Modules.Pins
{
    /// <summary>
    /// Interface for providing the pin info
    /// </summary>
    public interface IUpdateablePinInfoProvider
    {
        /// <summary>
        /// The pins info which should be displayed in the pins.
        /// </summary>
        string GetInfo();
    }
}
