/*
 * Named sound clip keys used by the music code, plus a property that picks a random in-game
 * background track.
 */
using System.Linq;
using GalsaNia.Core.Util;

namespace GalsaNia.Quatatia.Modules.Sound
{
  public static class SoundList
  {
    public const string BG_LOADINGSCREEN = "music_ladescreen";
    public const string ATMO_NO_VISITORS = "atmo_zoo_no_visitors";
    /// <summary>
    /// The same name also appears in the BG_GAME variants below.
    /// </summary>
    public const string BG_GRANDPAS_LETTER = "wondrous_tale";
    public const string BG_PANDA_BOX_OPENED = "music_Hintergrund_02";
    public const string BG_BOOSTER_GAME = "booster_game";

    private static string[] bg_variants =
    {
      "magical_ride",
      "wondrous_tale",
      "magical_tales"
    };

    public static string BG_GAME
    {
      // Takes the first entry of a randomized ordering, so separate reads can return different
      // tracks.
      get { return bg_variants.Randomized().First(); }
    }
  }
}
