/*
 * A validation step returned as an IEnumerator to iterate, plus drawing its status.
 */
using System.Collections;

namespace GalsaNia.Quatatia.Modules.Validation {
    public interface IValidation {
        IEnumerator StartValidation(); 
        void DrawStatus();
    }
}
