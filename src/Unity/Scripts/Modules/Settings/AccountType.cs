namespace GalsaNia.Quatatia.Modules.Settings
{
    /// <summary>
    /// Defines the kind of account.
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// Default account.
        /// </summary>
        Default,
        /// <summary>
        /// Portal account.
        /// </summary>
        Portal
    }
}
