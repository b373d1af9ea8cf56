/*
 * Whether an instance is the main park or a friend's.
 */
namespace GalsaNia.Quatatia.Park {
    public enum InstanceType
    {
        Main,
        Friend
    }
}
