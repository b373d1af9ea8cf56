/*
 * Holds inspector-assigned game and UI cameras and three key codes; the class defines no behavior.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Helper {

    public class AlignSceneViewToCamera : MonoBehaviour {

        public Camera GameCamera;
        public Camera UICamera;
        public KeyCode GameKey;
        public KeyCode UIKey;
        public KeyCode JobProviderKey;
    }
}
