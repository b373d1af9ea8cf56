namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Drives the updatables every frame.
    /// </summary>
    public interface IUpdater
    {
        /// <summary>
        /// Adds an updatable that receives TimedUpdate calls every frame from now on.
        /// </summary>
        void AddUpdatable(IUpdatable updatable);

        void RemoveUpdatable(IUpdatable updatable);

        /// <summary>
        /// Passes dtime on to every registered updatable.
        /// </summary>
        void Update(float dtime);
    }
}
