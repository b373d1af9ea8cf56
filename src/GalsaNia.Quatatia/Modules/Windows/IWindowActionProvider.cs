namespace GalsaNia.Quatatia.Modules.Windows
{
    /// <summary>
    /// A window that takes the <see cref="BaseWindowAction"/> of the navigation that shows it.
    /// </summary>
    public interface IWindowActionProvider
    {
        void SetWindowAction(BaseWindowAction action);
    }
}
