/*
 * Fills a notification explaining why breeding is not possible, with a title, content, optional
 * icon and up to three level-lock conditions. ProcessData only overwrites text fields when the
 * data supplies a non-empty string, so prefab texts stay otherwise. The third condition row
 * appears only when an upgrade is required.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding
{
  public class BreedingImpossibleReasonNotification :
    AbstractNotification<BreedingImpossibleReasonNotificationData>
  {
    public Text Title;
    public Text Content;
    public Image Image;
    public Text RequiredLevel;
    public LevelLockComponent Condition01;
    public LevelLockComponent Condition02;
    public LevelLockComponent Condition03;
    public Text Condition01Text;
    public Text Condition02Text;
    public Text Condition03Text;

    protected override void ProcessData(BreedingImpossibleReasonNotificationData data)
    {
      this._data = data;
      if (!string.IsNullOrEmpty(data.Title))
        this.Title.text = data.Title;
      if (!string.IsNullOrEmpty(data.Content))
        this.Content.text = data.Content;
      // Without an icon name, the image is hidden instead of keeping an old sprite.
      if (!string.IsNullOrEmpty(data.Icon))
      {
        this.Image.gameObject.SetActive(true);
        this.Image.sprite = IconUtils.GetIcon(data.Icon);
      }
      else
        this.Image.gameObject.SetActive(false);
      if (!string.IsNullOrEmpty(data.Condition01Text))
        this.Condition01Text.text = data.Condition01Text;
      if (!string.IsNullOrEmpty(data.Condition02Text))
        this.Condition02Text.text = data.Condition02Text;
      // The first condition is refreshed with -1 as its level, unlike the other two, which pass
      // their minimum levels.
      this.Condition01.Refresh(-1, data.Condition01);
      this.Condition02.Refresh(data.Condition02MinLevel, data.Condition02);
      // A RequiredUpgrade of zero or less hides the third condition row entirely and skips its
      // text and level.
      if (data.RequiredUpgrade > 0)
      {
        if (!string.IsNullOrEmpty(data.Condition03Text))
          this.Condition03Text.text = data.Condition03Text;
        this.Condition03.Refresh(data.Condition03MinLevel, data.Condition03);
        // The required-level label is optional in the prefab, hence the null check.
        if (this.RequiredLevel != null)
          this.RequiredLevel.text = data.RequiredUpgrade.ToString();
        this.Condition03.gameObject.SetActive(true);
      }
      else
        this.Condition03.gameObject.SetActive(false);
    }

    protected override void registerServices()
    {
      base.registerServices();
    }

    protected override void Init()
    {
      base.Init();
    }

    protected override void LateInit()
    {
      base.LateInit();
    }
  }
}
