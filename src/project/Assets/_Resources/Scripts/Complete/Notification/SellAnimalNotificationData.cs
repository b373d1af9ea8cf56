/*
 * Carries the warehouse product stack into the sell dialog, which opens with overlay, balance and
 * advisor shown.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;

public class SellAnimalNotificationData : BaseNotificationData
{
    public IUserProduct Product { get; set; }

    public override WindowMode WindowMode
    {
        get { return WindowMode.ShowOverlay | WindowMode.ShowBalance | WindowMode.ShowAdvisor; }
    }
}
