using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Assets;
using GalsaNia.Quatatia.Modules.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts
{
    public class CategoryFilter : MonoBehaviour
    {
        public ShopCategory Category;
    }
}
