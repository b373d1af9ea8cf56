using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notificationss
{
    /// <summary>
    /// Workaround to make text appear on device
    /// </summary>
    public class TextFixer : MonoBehaviour
    {
        public Text[] labels;

        /// <summary>
        /// Runs every frame over every label, so each entry in labels must be non-null.
        /// </summary>
        private void Update()
        {
            foreach (var item in labels)
            {
                item.text = item.text + string.Empty;
            }
        }
    }
}
