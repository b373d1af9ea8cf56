/*
 * Scene query for collidables within a radius of a position provider. The center is read from the
 * provider on each query, so a moving provider moves the search, and a null provider yields an
 * empty result.
 */
using System.Collections.Generic;
using System.Linq;

namespace Horde.Game.Tracking.Queries
{
    public class ProximityQuery : ISceneQuery
    {
        private IPositionProvider _center;
        private float _radius;

        public ProximityQuery(IPositionProvider position, float radius)
        {
            _center = position;
            _radius = radius;
        }

        public System.Collections.Generic.IEnumerable<T> Query<T>(Scene scene, int mask)
            where T : Collidable
        {
            return _center != null ?
                scene.Query<T>(_center.Position, _radius, mask) :
                Enumerable.Empty<T>();
        }
    }
}
