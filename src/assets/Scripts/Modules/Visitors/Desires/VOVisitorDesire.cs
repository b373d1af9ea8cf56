/*
 * Holds one visitor, the desire template that visitor currently has, and a settable Disposing
 * flag. It has no logic of its own.
 */
namespace GalsaNia.Quatatia.Modules.Visitors.Desires
{
    public class VOVisitorDesire : IVisitorDesire
    {
        #region ctor

        public VOVisitorDesire()
        {
        }

        #endregion ctor

        #region Properties

        public VOVisitorDesireTemplate Template { get; set; }

        public VisitorData Visitor { get; set; }
        public bool Disposing { get; set; }
        #endregion Properties
    }
}
