using GalsaNia.Animations;

namespace Assets.Quatatia.Modules.Animation
{
    /// <summary>
    /// The animation entities read from the animation descriptions (.xml), by id.
    /// </summary>
    public interface IAnimationEntityDatabase
    {
        void ParseXML(string xml);

        /// <summary>The entity of this id, null if none was read.</summary>
        Entity GetEntityById(int id);
    }
}
