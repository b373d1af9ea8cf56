/*
 * Scene query that returns the collidables of type T matching the mask inside one fixed rectangle
 * given at construction.
 */
using Vectrics;

namespace Horde.Game.Tracking.Queries
{
    public class AreaQuery : ISceneQuery
    {
        private Rectangle2D _rect = Rectangle2D.Zero;

        public AreaQuery(Rectangle2D rect)
        {
            _rect = rect;
        }

        public System.Collections.Generic.IEnumerable<T> Query<T>(Scene scene, int mask)
            where T : Collidable
        {
            return scene.Query<T>(_rect, mask);
        }
    }
}
