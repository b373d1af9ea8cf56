/*
 * Adds flag tests for a Collidable's Flags, taking the mask as an enum value, a raw int or flag
 * names. HasFlags requires every bit of the mask; HasAnyFlags requires at least one. An empty mask
 * makes HasFlags true and HasAnyFlags false.
 */
using System;

namespace Horde
{
    public static class Extensions
    {
        public static bool HasFlags( this Collidable obj, StaticHordeFlags flags )
        {
            int mask = (int)flags;
            return ( obj.Flags & mask ) == mask;
        }

        public static bool HasFlags( this Collidable obj, int flags )
        {
            return ( obj.Flags & flags ) == flags;
        }

        public static bool HasFlags( this Collidable obj, params string[] flagNames )
        {
            // Names are turned into bits by HordeFlags.Parse, which ORs the bits of each name.
            int mask = HordeFlags.Parse( flagNames );
            return ( obj.Flags & mask ) == mask;
        }

        public static bool HasAnyFlags( this Collidable obj, int flags )
        {
            return ( obj.Flags & flags ) != 0;
        }

        public static bool HasAnyFlags( this Collidable obj, StaticHordeFlags flags )
        {
            int mask = (int)flags;
            return ( obj.Flags & mask ) != 0;
        }

        public static bool HasAnyFlags( this Collidable obj, params string[] flagNames )
        {
            int mask = HordeFlags.Parse( flagNames );
            return ( obj.Flags & mask ) != 0;
        }
    }
}
