/*
 * Serializable key and GameObject pair, so lists of them can be edited in the Unity Inspector.
 */
using System;
using UnityEngine;

namespace GalsaNia.Assets.Quatatia.Helper
{
    [Serializable]
    public class StringGameObjectPair
    {
        public string key;
        public GameObject gameObject;
    }
}
