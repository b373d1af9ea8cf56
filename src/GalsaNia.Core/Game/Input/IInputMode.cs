using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input
{
    /// <summary>What the player's input on the park does at the moment (place an entity, feed, pet ...).</summary>
    public interface IInputMode
    {
        /// <summary>Whether the camera scrolls when the pointer reaches the screen border.</summary>
        bool ShouldScrollAtBorder { get; }

        bool IsHotZone(Cell cell);

        void Start();

        void Cancel();

        void Commit();

        void OnClicked(Cell cell);

        void SetCurrentCell(Cell cell);

        void SetDown(bool down, Cell cell, GameEntity entity);

        void OnEntitySelected(GameEntity entity);

        void OnEntityHeldDown(GameEntity entity);
    }
}
