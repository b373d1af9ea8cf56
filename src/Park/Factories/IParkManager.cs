/*
 * Loads the park with an optional callback, exposes its data, entity manager and levels, and can
 * de-initialize.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park {
    public interface IParkManager {
        VOPark ParkData { get; }
        void Load(Action callback = null);
        void DeInitialize();
        bool IsInitialized { get; }
        IEntityManager EntityManager { get; }

        IEnumerable<LevelInfo> Levels { get; }
    }
}
