namespace Assets.Scripts.Motion
{
    /// <summary>
    /// The module telling an animal's animator where the animal moves and aims (its target animator state),
    /// and whether it is culled (not animated while out of sight).
    /// </summary>
    public interface IAnimalAnimatorStateProvider
    {
        bool Cull { get; }

        AnimalAnimatorState GetActorAnimatorState();
    }
}
