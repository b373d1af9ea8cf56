namespace GalsaNia.Quatatia.DataBinding
{
    /// <summary>
    /// A view that is set up (<see cref="Init"/>) once its data has been given to it.
    /// </summary>
    public interface IViewModel
    {
        void Init();
    }
}
