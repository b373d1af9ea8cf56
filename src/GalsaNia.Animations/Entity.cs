namespace GalsaNia.Animations
{
    /// <summary>
    /// An entity of an animation description (.xml): an actor or one of its parts, with its properties.
    /// </summary>
    public class Entity
    {
        public int Id { get; set; }

        public string SystemName { get; set; }

        public string Type { get; set; }

        public Property[] Properties { get; set; }
    }
}
