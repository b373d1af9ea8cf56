namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Something updated every frame by the application updater; TimedUpdate returns false to stop being updated.
    /// </summary>
    public interface IUpdatable
    {
        void SetUpdater(IUpdater updater);

        /// <summary>
        /// dtime is the elapsed frame time; returning false ends further updates.
        /// </summary>
        bool TimedUpdate(float dtime);
    }
}
