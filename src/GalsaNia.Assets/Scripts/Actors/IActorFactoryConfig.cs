namespace GalsaNia.Assets.Scripts.Actors
{
    /// <summary>
    /// The scene component that configures the actor factory (the visitors' looks); the factory
    /// keeps the one set with <see cref="ActorFactory.SetFactoryConfig"/>.
    /// </summary>
    public interface IActorFactoryConfig
    {
    }
}
