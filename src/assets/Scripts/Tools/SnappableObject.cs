/*
 * Snap rounds the position to whole units on x and z, and to half units on y.
 */
using UnityEngine;

namespace GalsaNia.Scripts.Tools.LevelDesign
{
    public class SnappableObject : AbstarctSnappableObject
    {
        public override void Snap()
        {
            // The y value is doubled, rounded and halved; for example, 1.3 becomes 2.6, rounds to
            // 3, and ends as 1.5.
            transform.position = new Vector3(
            Mathf.RoundToInt(transform.position.x),
            Mathf.RoundToInt(transform.position.y*2) * 0.5f,
            Mathf.RoundToInt(transform.position.z)
            );
        }
    }
}
