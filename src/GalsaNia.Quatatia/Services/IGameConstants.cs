using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Services
{
    /// <summary>
    /// The game's numeric constants by key, as the server's table gives them (GameConstants).
    /// </summary>
    public interface IGameConstants : IInitializable
    {
        float GetNumber(string key);
    }
}
