/*
 * Carries the placed animal and its product template into the context-menu sell dialog, which
 * opens with overlay, balance and advisor shown.
 */
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;

public class SellAnimalFromContextMenuNotificationData : BaseNotificationData
{
    public AnimalDataProvider Animal { get; set; }

    public IProductTemplate Product { get; set; }

    public override WindowMode WindowMode
    {
        get { return WindowMode.ShowOverlay | WindowMode.ShowBalance | WindowMode.ShowAdvisor; }
    }
}
