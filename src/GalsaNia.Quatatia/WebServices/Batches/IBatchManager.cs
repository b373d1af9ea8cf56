namespace GalsaNia.Quatatia.WebServices.Batches
{
    public interface IBatchManager
    {
        /// <summary>
        /// The batch that collects the player's commands and is sent every few seconds, on pause, or at once
        /// by an instant command.
        /// </summary>
        ExecutionBatch LazyBatch { get; }
    }
}
