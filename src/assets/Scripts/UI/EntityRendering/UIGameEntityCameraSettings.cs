/*
 * Holds a camera offset and Euler rotation that UIGameEntityView applies to previews.
 */
using UnityEngine;


namespace GalsaNia.Scripts.UI.EntityRendering
{
    public class UIGameEntityCameraSettings : MonoBehaviour
    {
        public Vector3 Position;
        public Vector3 Rotation;
    }
}
