/*
 * A single operation that mills a given amount of a craftable.
 */
namespace GalsaNia.Quatatia.Modules.Items.Crafting
{
    public interface ICraftingManager
    {
        void MillCraftable(CraftableInfo craftable, int amount);
    }
}
