using Horde;

namespace kime
{
    public static class WorldScene
    {
        /// <summary>
        /// The flag masks that select the kinds of collidables in scene queries.
        /// </summary>
        public enum Layer
        {
            Barricades = StaticHordeFlags.Barricade,
            Bodies = StaticHordeFlags.Motive,
        }
    }
}
