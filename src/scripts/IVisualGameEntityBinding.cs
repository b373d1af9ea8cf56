using GalsaNia.Core.Game.Entities;

/// <summary>Binds the view of an entity to its visual state flags (see IVisualStateProvider).</summary>
public interface IVisualGameEntityBinding
{
    GameEntity Entity { get; set; }

    bool HasStateFlag(string stateFlag);
}

/// <summary>A part of an entity's view that shows or hides itself by the entity's visual state flags.</summary>
public interface IVisualStateComponent
{
    void UpdateVisibility(IVisualGameEntityBinding entityBinding);
}
