using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// A list view: the layout group its items sit in (the config's own object when none is set) and the template
    /// (<see cref="Prefab"/>) new items are made from.
    /// </summary>
    public class ListConfig : MonoBehaviour
    {
        public LayoutGroup LayoutGroup;

        public GameObject Prefab;

        public Transform Container
        {
            get { return LayoutGroup != null ? LayoutGroup.transform : transform; }
        }
    }
}
