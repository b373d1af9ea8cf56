/*
 * Friend slot states with explicit values 0 to 3, Filled being the default.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public enum FriendSlotState
    {
        Filled = 0,
        Open = 1,
        Closed = 2,
        Deleted = 3
    }
}
