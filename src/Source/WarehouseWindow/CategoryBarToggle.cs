/*
 * Unity component that only holds a shop category, set in the inspector, for other scripts to
 * read.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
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
