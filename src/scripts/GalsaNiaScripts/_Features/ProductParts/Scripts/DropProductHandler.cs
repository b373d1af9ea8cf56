using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Items.Products.Construction;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class DropProductHandler : DropHandler<IUserProduct>
    {
    }
}
