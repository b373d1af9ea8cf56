/*
 * A directed edge to a NavNode carrying a base cost, a dynamic cost and a scratch value; a
 * negative Cost marks the edge disabled.
 */
namespace Horde.Game
{
    public struct Transition
    {
        public float Cost;
        public float DynamicCost;
        public float Temp;
        public readonly NavNode Target;

        public Transition(NavNode target, float cost)
        {
            Cost = cost;
            Target = target;
            DynamicCost = 0.0f;
            Temp = 0.0f;
        }

        public bool Enabled
        {
            // Zero counts as enabled, so a default Transition is enabled.
            get { return Cost >= 0.0f; }
        }
    }
}
