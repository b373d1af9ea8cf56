using System;

namespace GalsaNia.Animations
{
    /// <summary>
    /// A named value of an animation entity, animation or event, kept as text with its type's name.
    /// </summary>
    [Serializable]
    public class Property
    {
        public string Name;
        public string Value;
        public string Type;
    }
}
