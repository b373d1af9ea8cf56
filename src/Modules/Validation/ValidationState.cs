/*
 * The progress states of a validation run, and the styles used to display them.
 */
namespace GalsaNia.Quatatia.Modules.Validation {
    public enum ValidationState {
        none, waiting, testing, error, success
    }

    public enum ValidationStyle {
        normal, error, success
    }
}
