using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop
{
  /// <summary>
  /// Badge showing how many shop items are flagged new, optionally narrowed to one category.
  /// </summary>
  public class ShopItemsNewIndicator : ViewModelBehavior
  {
    /// <summary>
    /// With Category None, every new item counts. SubCategory is checked only when Category is set.
    /// </summary>
    [Header("Optional")]
    public ShopCategory Category = ShopCategory.None;
    public ShopCategory SubCategory = ShopCategory.None;
    private IShopManager _shopManager;

    public Transform Indicator;
    public Text NewText;

    protected override void registerServices()
    {
      base.registerServices();
      _shopManager = _serviceLocator.GetService<IShopManager>();
    }

    protected override void Init()
    {
      base.Init();
      AddSubscribtionForCleanup(
        _bus.Subscribe<NewShopItemsMessage>(OnNewShopItem));
      AddSubscribtionForCleanup(
        _bus.Subscribe<AllInitializedMessage>(OnGameInit));
      // Also refreshed when the game finishes initializing, so the count reflects the items
      // available then.
      Refresh();
    }

    private void OnGameInit(AllInitializedMessage msg)
    {
      Refresh();
    }

    private void OnNewShopItem(NewShopItemsMessage msg)
    {
      Refresh();
    }

    //Counts the new shop items and updates the indicator
    public void Refresh()
    {
      // While inactive, the badge is not updated, and it keeps its last value until another
      // message arrives.
      if (!gameObject.activeInHierarchy) return;
      var newItemsCount = 0;
      var allItems = _shopManager.GetItems();
      foreach (var item in allItems)
      {
        if (!item.IsNew) continue;
        var getItem = false;  //Should the item be counted or not
        // Category A with SubCategory B counts an item tagged A and B, but not one tagged A alone.
        if (Category != ShopCategory.None)
        {
          if (item.Categories.Contains(Category))
          { //Item with the category exists !
            if (SubCategory != ShopCategory.None)
            {//If subCategory is not none, check if it has one
              if (item.Categories.Contains(SubCategory))
              { //Yes item has sub category
                getItem = true;
              }
            }
            else
            {//No sub category so its gonna take place
              getItem = true;
            }
          }
        }
        else
        {
          getItem = true;
        }

        if (getItem)
        {
          newItemsCount++;
        }
      }

      // A count of 0 hides the badge and leaves the old number in the text.
      if (newItemsCount > 0)
      {
        NewText.text = newItemsCount.ToString();
        Indicator.gameObject.SetActive(true);
      }
      else
      {
        Indicator.gameObject.SetActive(false);
      }
    }

  }
}
