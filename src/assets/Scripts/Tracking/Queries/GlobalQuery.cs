/*
 * Scene query that returns every collidable of type T matching the mask, with no spatial limit.
 */
using System.Collections.Generic;

namespace Horde.Game.Tracking.Queries
{
    public class GlobalQuery : ISceneQuery
    {
        public GlobalQuery()
        {
        }

        public IEnumerable<T> Query<T>(Scene scene, int mask)
            where T : Collidable
        {
            return scene.Query<T>(mask);
        }
    }
}
