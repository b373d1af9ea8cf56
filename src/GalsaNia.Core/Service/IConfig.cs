namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Read access to configuration values by path (e.g. "cdn/baseurl").
    /// </summary>
    public interface IConfig
    {
        bool HasValue(string path);

        string GetValue(string path);
    }
}
