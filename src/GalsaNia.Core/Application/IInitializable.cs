namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Something the application initializer brings up after login (lower <see cref="PriorityNum"/> first)
    /// and takes down on de-initialization.
    /// </summary>
    public interface IInitializable
    {
        /// <summary>
        /// Sort key for initialization: lower values are brought up before higher ones.
        /// </summary>
        int PriorityNum { get; }

        bool IsInitialized { get; }

        void Initialize();

        void DeInitialize();
    }
}
