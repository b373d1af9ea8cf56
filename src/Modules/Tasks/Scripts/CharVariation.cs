/*
 * Lists character variants, which mix sizes with one mood variant.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Scripts {
    public enum CharVariation { Big, Small, Happy, Medium }
}
