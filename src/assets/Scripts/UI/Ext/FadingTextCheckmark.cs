/*
 * A FadingText whose type name makes FadingTextWidget load its own prefab.
 */
using UnityEngine;

namespace GalsaNia.Scripts.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FadingTextCheckmark : FadingText
    {
    }
}
