namespace GalsaNia.Quatatia.Modules.Systemlog
{
    /// <summary>
    /// The data of a log entry, of the type its IEntryDataProvider reads and words (Entry.GetData).
    /// </summary>
    public interface IEntryData
    {
    }
}
