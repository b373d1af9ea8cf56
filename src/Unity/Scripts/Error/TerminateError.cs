/*
 * Reasons for terminating, from uncaught exceptions and communication faults to a forced restart.
 */
namespace GalsaNia.Quatatia.Modules.Error
{
    public enum TerminateError
    {
        UncaughtException,

        CriticalCommunicationFault,

        CriticalCommunicationTimeout,

        ForceRestart
    }
}
