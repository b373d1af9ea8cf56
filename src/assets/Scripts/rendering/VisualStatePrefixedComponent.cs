
/*
 * A renderer-toggling component whose flag names are namespaced: Awake runs the base setup, then
 * prepends Prefix to every required and forbidden flag once.
 */
namespace GalsaNia.Scripts.Rendering
{
    public class VisualStatePrefixedComponent : VisualStateComponent
    {
        /// <summary>
        /// With a null Prefix, concatenation leaves each flag unchanged.
        /// </summary>
        public string Prefix = null;

        public void Awake()
        {
            base.Awake();
            
            RequiredStateFlags = _Prefixed(RequiredStateFlags);
            ForbiddenStateFlags = _Prefixed(ForbiddenStateFlags);
        }

        private string[] _Prefixed(string[] org)
        {
            var ret = new string[org.Length];
            for (var i = 0; i < org.Length; i++)
            {
                ret[i] = Prefix + org[i];
            }
            return ret;
        }
    }
}
