namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Brings the registered initializables up in priority order and publishes AllInitializedMessage when all are.
    /// </summary>
    public interface IInitializer
    {
        /// <summary>
        /// priority decides the order of initialization, with lower values first.
        /// </summary>
        void RegisterInitializable(IInitializable initializable, int priority);

        void InitializeAll();
    }
}
