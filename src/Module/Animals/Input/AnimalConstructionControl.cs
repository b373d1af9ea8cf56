/*
 * Places a bought or inventory animal into an enclosure and restores its saved growth state.
 * CreateEntity first builds the entity through the base control. When the user product carries
 * animal info, it copies the remaining baby time and breeding cooldown onto the new animal's data.
 * Construct then finds the enclosure standing on the animal's cell and hands the animal, the
 * product and the user product to CreateAnimalInEnclosureCommand, which does the placement work.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Park;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Animals.Input
{
    public class AnimalConstructionControl : EntityConstructionControl
    {
        public AnimalConstructionControl(IProductTemplate product, bool buyItem, IUserProduct info = null)
            : base(product, buyItem, info, false)
        {
            BuyProduct = buyItem;
        }

        public override void Construct(GameEntity entity)
        {
            // Takes the first non-ground entity on the animal's cell that has an
            // EnclosureContainerModule. If there is none, enclosure is null and is passed to the
            // command unchanged.
            GameEntity enclosure = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager
                .GetNonGroundEntitiesAt(entity.Spatial.Cell, false).FirstOrDefault(e => e.HasModule<EnclosureContainerModule>());
            var command = new CreateAnimalInEnclosureCommand(Product, entity.GetModule<AnimalDataProvider>(), enclosure, _userProduct);
            command.Execute();
        }

        public override GameEntity CreateEntity()
        {
            var gameObject = base.CreateEntity();
            // A null user product is possible through the default parameter. The entity then keeps
            // its template defaults and only the base construction applies.
            if (_userProduct != null)
            {
                AnimalUserProductInfo animalInfo = (_userProduct.Info as AnimalUserProductInfo);
                if (animalInfo != null)
                {
                    AnimalDataProvider animal = gameObject.GetModule<AnimalDataProvider>();
                    if (animalInfo.IsBaby)
                    {
                        // A saved positive remaining time resumes growth where it stopped.
                        // Otherwise the full template GrowDuration starts from now, e.g.
                        // AdultTimeLeft 0 and GrowDuration 3600 gives an AdultTime one hour ahead.
                        if(animalInfo.AdultTimeLeft > 0)
                        {
                            animal.Data.AdultTime = Quatatia.Helper.EpochTime.FromDelta(animalInfo.AdultTimeLeft);
                        }
                        else
                        {
                            animal.Data.AdultTime = Quatatia.Helper.EpochTime.FromDelta(animal.Template.GrowDuration);
                        }
                        // Clearing the flag lets the adult reward be collected once this baby
                        // grows up.
                        animal.Data.AdultRewardGranted = false;
                        gameObject.GetModule<Modules.AnimalGrowthModule>().ChangeToBaby();
                    }
                    // A cooldown is restored only when time is left. Otherwise the data keeps
                    // whatever value it already has.
                    if (animalInfo.BreedingCooldownLeft > 0)
                    {
                        animal.Data.BreedingCooldown = Quatatia.Helper.EpochTime.FromDelta(animalInfo.BreedingCooldownLeft);
                    }
                }
            }

            return gameObject;
        }
    }
}
