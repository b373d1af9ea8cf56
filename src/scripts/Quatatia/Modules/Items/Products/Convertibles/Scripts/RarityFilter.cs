/*
 * A Toggle tagged with a rarity; Enabled reads the toggle's state through a reference cached in
 * Awake, so it works only after Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles.Scripts
{
    /// <summary>
    /// Makes sure a Toggle is present for the GetComponent call in Awake.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class RarityFilter : MonoBehaviour
    {
        public ProductRarity Rarity;

        private Toggle _toggle;

        public bool Enabled {
            get
            {
                return _toggle.isOn;
            }
        }

        private void Awake()
        {
            _toggle = GetComponent<Toggle>();
        }
    }
}
