/*
 * The base MonoBehaviour for level-design objects that align themselves through Snap.
 */
using UnityEngine;

namespace GalsaNia.Scripts.Tools.LevelDesign
{
    public abstract class AbstarctSnappableObject : MonoBehaviour
    {
      public abstract void Snap();
    }
}
