using System.Collections.Generic;
using Vectrics;

namespace Horde
{
    public static class SceneExtensions
    {
        /// <summary>
        /// The collidables of the type overlapping the circle, whatever their flags.
        /// </summary>
        public static IEnumerable<T> Query<T>(this Scene scene, Vector2D position, float radius) where T : Collidable
        {
            return scene.Query<T>(position, radius, 0);
        }
    }
}
