/*
 * Sources that can change a visitor's mood.
 */
namespace GalsaNia.Quatatia.Modules.Visitors.Mood {
    public enum MoodReason {
        Animal,
        Waste,
        Decoration,
        Store,
        DesireFulfilled
    }
}
