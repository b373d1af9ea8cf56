/*
 * Has the same members as IValidation for icon sub-validators, but does not extend it.
 */
using System.Collections;

namespace GalsaNia.Quatatia.Modules.Validation.Validators {
    public interface IIconSubValidator {
        void DrawStatus();
        IEnumerator StartValidation();
    }
}
