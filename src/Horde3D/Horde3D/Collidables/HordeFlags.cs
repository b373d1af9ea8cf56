/*
 * Maps flag names to bits through a BitField built from StaticHordeFlags, and separates bits
 * beyond the enum's own values as custom flags. It parses name lists and comma-separated strings
 * into masks, and turns masks back into names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vectrics.Data;

namespace Horde
{
    public class HordeFlags
    {
        private static BitField _bits = new BitField( typeof( StaticHordeFlags ) );
        /// <summary>
        /// This is the OR of every StaticHordeFlags value, used to mask out the built-in bits.
        /// </summary>
        private static int _staticFlags = AllFlags( typeof( StaticHordeFlags ) );

        /// <summary>
        /// These are all bits the BitField knows, minus the built-in ones.
        /// </summary>
        public static int CustomFlags { get { return ( _bits.GetAllBits() & ~_staticFlags ); } }

        private static int AllFlags( Type type )
        {
            int flags = 0;
            foreach( string name in Enum.GetNames( type ) )
                flags |= (int)Enum.Parse( type, name );
            return flags;
        }

        public static int Parse( params string[] flagNames )
        {
            int flags = 0;
            foreach( var name in flagNames )
                flags |= _bits.GetBits( name );
            return flags;
        }

        /// <summary>
        /// The string is split on commas and each part trimmed. Example: "A, B" becomes "A" and
        /// "B".
        /// </summary>
        public static int ParseCommaSeperated( string mask )
        {
            string [] flags = mask.Split( ',' );
            return Parse( flags.Select( sValue => sValue.Trim() ).ToArray() );
        }

        public static IEnumerable<string> GetNames( int flags )
        {
            return _bits.GetNames( flags );
        }

        /// <summary>
        /// Names are joined with ", ", the same separator ParseCommaSeperated accepts.
        /// </summary>
        public static string ToString( int flags )
        {
            return String.Join( ", ", GetNames( flags ).ToArray() );
        }

        
    }
}
