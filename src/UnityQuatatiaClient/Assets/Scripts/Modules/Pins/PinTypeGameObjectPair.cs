/*
 * Serializable entry that maps a base type to a prefab. The render manager uses the first entry
 * that matches.
 */
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Pins
{
    [Serializable]
    public class PinTypeGameObjectPair
    {
        public GameObject GameObject;
        public PinBaseType Type;
    }
}
