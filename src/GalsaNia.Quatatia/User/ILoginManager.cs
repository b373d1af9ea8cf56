namespace GalsaNia.Quatatia.User
{
    /// <summary>
    /// Validates the game version and logs the device or a named user in (LoginManager).
    /// </summary>
    public interface ILoginManager
    {
        string DeviceUUID { get; }

        string GetPreloadedLoca(string key);
        void ValidateVersion(string gameVersion);
        void Login(LoginData login = null);
        void ReLogin();
    }
}
