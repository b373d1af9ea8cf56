/*
 * Holds the game constants table as a dictionary from strings to untyped values, plus a pair type
 * built from constructor arguments.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GameContantEntry
    {
        /// <summary>
        /// Needs at least two arguments, since fewer throw IndexOutOfRangeException; any beyond two
        /// are ignored.
        /// </summary>
        public GameContantEntry(params object[] parameters)
        {
            First = parameters[0];
            Second = parameters[1];
        }

        public object First { get; set; }
        public object Second { get; set; }
    }

    public class GetGameConstantsTableResponse : Dictionary<string, object>
    {
        public GetGameConstantsTableResponse()
        {
        }
    }
}
