/*
 * Message severities, ordered from Debug, the lowest, to Error.
 */
namespace GalsaNia.Core.Utils
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
