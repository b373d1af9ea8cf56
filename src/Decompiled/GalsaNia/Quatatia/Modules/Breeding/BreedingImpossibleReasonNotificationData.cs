/*
 * Data for the breeding-impossible notification: texts, lock states and minimum levels for three
 * conditions, a required upgrade, and an icon. It always opens as an overlay.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Breeding
{
  public class BreedingImpossibleReasonNotificationData : BaseNotificationData
  {
    /// <summary>
    /// Values above zero make the notification show the third condition row and this number.
    /// </summary>
    public int RequiredUpgrade { get; set; }

    public string Condition01Text { get; set; }

    public string Condition02Text { get; set; }

    public string Condition03Text { get; set; }

    public LevelLockState Condition01 { get; set; }

    public LevelLockState Condition02 { get; set; }

    public int Condition02MinLevel { get; set; }

    public LevelLockState Condition03 { get; set; }

    public int Condition03MinLevel { get; set; }

    public string Icon { get; set; }

    public override WindowMode WindowMode
    {
      get
      {
        return WindowMode.ShowOverlay;
      }
    }
  }
}
