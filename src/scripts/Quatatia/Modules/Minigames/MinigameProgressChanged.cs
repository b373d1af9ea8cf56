namespace GalsaNia.Quatatia.Modules.Minigames
{
    /// <summary>
    /// Handler for minigame progress changes.
    /// </summary>
    /// <param name="isDone">Whether the minigame is done.</param>
    public delegate void MinigameProgressChanged(bool isDone);
}
