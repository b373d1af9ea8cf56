/*
 * Reports that a ball kick happened for an animal; PlayWidget counts each one as a play click.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Park;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Play
{
    public class PlayedWithAnimalMessage : MessageBase
    {
        public PlayedWithAnimalMessage(object sender, AnimalDataProvider animal, bool animalReachedBall) : base(sender)
        {
            Animal = animal;
            AnimalReachedBall = animalReachedBall;
        }

        public AnimalDataProvider Animal { get; private set; }
        public bool AnimalReachedBall { get; private set; }
    }
}
