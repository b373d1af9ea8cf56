/*
 * Component that only holds one EnclosureType value, set in the Inspector.
 */
using GalsaNia.Quatatia.Modules.Enclosures;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class EnclosureTypeFilter : MonoBehaviour
    {
        public EnclosureType EnclosureType;
    }
}
