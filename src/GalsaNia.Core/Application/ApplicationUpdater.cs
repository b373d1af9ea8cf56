using System.Collections.Generic;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Calls TimedUpdate of each added updatable once per Update, in the order they were added; one that
    /// returns false is removed. Updatables added or removed during an update take effect from the next one.
    /// </summary>
    public class ApplicationUpdater : IUpdater
    {
        private readonly List<IUpdatable> _updatables = new List<IUpdatable>();

        public void AddUpdatable(IUpdatable updatable)
        {
            if (updatable != null && !_updatables.Contains(updatable))
            {
                _updatables.Add(updatable);
            }
        }

        public void RemoveUpdatable(IUpdatable updatable)
        {
            _updatables.Remove(updatable);
        }

        public void Update(float dtime)
        {
            foreach (IUpdatable updatable in _updatables.ToArray())
            {
                if (_updatables.Contains(updatable) && !updatable.TimedUpdate(dtime))
                {
                    _updatables.Remove(updatable);
                }
            }
        }
    }
}
