/*
 * The two visitor moods: happy and unhappy.
 */
namespace GalsaNia.Quatatia.Modules.Visitors.Mood {
    public enum MoodType {
        Happy, Unhappy
    }
}
