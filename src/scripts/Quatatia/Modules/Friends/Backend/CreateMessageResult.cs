namespace GalsaNia.Quatatia.Modules.Friends.Backend
{
    /// <summary>
    /// Results of the backend messages create service
    /// </summary>
    public enum CreateMessageResult
    {
        /// <summary>
        /// The success
        /// </summary>
        SUCCESS = 1,
        /// <summary>
        /// The error unknown recipient
        /// </summary>
        ERROR_UNKNOWN_RECIPIENT = 2,
        /// <summary>
        /// The error deactivated
        /// </summary>
        ERROR_DEACTIVATED,
        /// <summary>
        /// The error blocked
        /// </summary>
        ERROR_BLOCKED,
        /// <summary>
        /// The error connection fault
        /// </summary>
        ERROR_CONNECTION_FAULT,
        /// <summary>
        /// The error spam
        /// </summary>
        ERROR_SPAM,
        /// <summary>
        /// The error double
        /// </summary>
        ERROR_DOUBLE,
        /// <summary>
        /// The error ignore
        /// </summary>
        ERROR_IGNORE
    }
}
