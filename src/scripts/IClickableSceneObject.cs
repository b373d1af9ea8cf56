/// <summary>An object of the park's scene that reacts when the player clicks it or points at it.</summary>
public interface IClickableSceneObject
{
    void OnClicked();

    void OnPointerEnter();

    void OnPointerExit();
}
