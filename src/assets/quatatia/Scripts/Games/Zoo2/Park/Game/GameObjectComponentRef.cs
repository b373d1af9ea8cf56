/*
 * Plain data holder for one component reference of a game object definition, filled by
 * BaseParkManager.LoadComponentRef from a component node's attributes.
 */
namespace GalsaNia.Quatatia.Park
{
    public class GameObjectComponentRef
    {
        public string id;
        public string type;
        public string skin;
        public string skin_shadow;
        public string resourcePack;
        public string state;
        public string animationBundleId;
        public string visualstate;
        public string animationcompletestate;
        public string animation;
        public string effect;
        public bool interruptable;
    }
}
