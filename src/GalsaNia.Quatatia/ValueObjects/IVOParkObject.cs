using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// The data of an object placed in the park: its id, the template it was made from and where it stands.
    /// </summary>
    public interface IVOParkObject
    {
        MongoId Id { get; }

        string TemplateId { get; }

        float Scale { get; }

        float Rotation { get; }
    }
}
