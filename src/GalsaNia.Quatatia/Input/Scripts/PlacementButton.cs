using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.Scripts
{
    /// <summary>
    /// A button of the placement bar (confirm, cancel, rotate) that can be enabled and disabled.
    /// </summary>
    public class PlacementButton : MonoBehaviour
    {
        public Button Button;

        public bool isEnabled
        {
            get { return Button == null || Button.interactable; }
            set
            {
                if (Button != null)
                {
                    Button.interactable = value;
                }
            }
        }
    }
}
