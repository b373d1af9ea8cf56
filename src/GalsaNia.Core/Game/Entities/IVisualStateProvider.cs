namespace GalsaNia.Core.Game.Entities
{
    public delegate void VisualStateChangedEvent();

    /// <summary>A module giving visual state flags ("dirty" ...) to the entity's view, and telling when they change.</summary>
    public interface IVisualStateProvider
    {
        event VisualStateChangedEvent OnStateChanged;

        bool HasVisualState(string state);
    }
}
