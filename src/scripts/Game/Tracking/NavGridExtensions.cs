namespace Horde.Game
{
    public static class NavGridExtensions
    {
        /// <summary>
        /// Floods from the seeds up to the total cost, with the dynamic costs at full weight.
        /// </summary>
        public static float Flood(this NavGrid grid, float maxTotalCost)
        {
            return grid.Flood(maxTotalCost, 1f);
        }

        public static Path TraceTightPath(this NavGrid grid, NavNode traceStart)
        {
            return GridOps.TraceTightPath(grid, traceStart);
        }
    }
}
