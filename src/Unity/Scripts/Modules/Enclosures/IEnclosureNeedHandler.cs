namespace GalsaNia.Quatatia.Modules.Enclosures
{
    /// <summary>
    /// Interface to handle User registered UserNeeds
    /// </summary>
    public interface IEnclosureNeedHandler
    {
        /// <summary>
        /// The Priority the Handler has
        /// </summary>
        EnclosureNeedHandlerPriority Priority { get; }

        /// <summary>
        /// Handle the UserNeed through the NeedHandleModule
        /// </summary>
        /// <param name="enclosureNeedModule">Module that started the NeedHandlingProcess</param>
        /// <returns>True if the Need is really handled by the handler, otherwise False</returns>
        bool HandleEnclosureNeed(EnclosureNeedModule enclosureNeedModule);
    }
}
