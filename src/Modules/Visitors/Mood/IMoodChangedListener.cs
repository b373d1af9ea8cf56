/*
 * An entity module that is told the new mood and whether the change was visualized.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Visitors.Mood {
    public interface IMoodChangedListener : IGameEntityModule {
        void MoodChanged(MoodType newMood, bool visualized);
    }
}
