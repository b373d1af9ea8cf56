/*
 * Pairs a Text and an Image reference, both set in the Inspector, on one object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GalsaNia.Scripts.UI
{
    public class ImageText : MonoBehaviour
    {
        public Text Text;
        public Image Image;
    }
}
