/*
 * String constants holding two table names for use with the generic cache.
 */
namespace GalsaNia.Quatatia.Modules.Cache {
    internal class GenericCacheTables {
        public const string LOCA = "LocaPart";
        public const string TEXTURES = "Textures";
    }

}
