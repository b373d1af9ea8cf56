namespace Horde
{
    /// <summary>
    /// The flag masks of the kinds of obstacles, for scene queries.
    /// </summary>
    public static class ObstacleType
    {
        public const int Barricade = (int)StaticHordeFlags.Barricade;
    }
}
