using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Popularity
{
    /// <summary>
    /// The popularity display of the in-game menu: the place where collected followers fly to.
    /// </summary>
    public class PopularityWidget : MonoBehaviour
    {
        public static PopularityWidget Instance;

        public Transform PopularityIcon;

        public Vector3 POP_DROP_LOCATION { get { return PopularityIcon.position; } }

        protected void Awake()
        {
            Instance = this;
        }
    }
}
