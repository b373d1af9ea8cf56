/*
 * Places a new animal from the inventory into an enclosure. It first sets level, baby state, adult
 * time and reward flag from the user product info, and records a build statistic. Next it runs the
 * base creation and links the animal to the enclosure. It chooses a gender that balances the
 * existing animals, then registers the animal, resets needs and revalidates charges. Existing
 * animals play a happy animation, while a first animal seeds the enclosure's navigation from its
 * cell. Babies also get a birth effect one frame later. Gender and enclosure id are included in
 * the transfer data.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Commands;
using Assets.Scripts.Motion;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Animals
{
    public class CreateAnimalInEnclosureCommand : CreateEntityFromInventoryCommand
    {
        protected AnimalDataProvider _animal;
        protected GameEntity _enclosure;
        /// <summary>
        /// Set at the start of ExecuteCommand and read later in the same call.
        /// </summary>
        protected bool _isBaby;

        public CreateAnimalInEnclosureCommand(IProductTemplate product, AnimalDataProvider animal, GameEntity enclosure, IUserProduct userProduct)
            : base(product, animal, userProduct)
        {
            _animal = animal;
            _enclosure = enclosure;
        }

        protected override void ExecuteCommand()
        {
            AnimalUserProductInfo animalUserProductInfo = _userProduct.Info as AnimalUserProductInfo;
            _isBaby = animalUserProductInfo != null && animalUserProductInfo.IsBaby;

            // The level falls back to 1 when there is no animal info or its saved level is not
            // positive.
            if (animalUserProductInfo != null
                && animalUserProductInfo.Level > 0)
            {
                _animal.Data.Level = animalUserProductInfo.Level;
            }
            else
            {
                _animal.Data.Level = 1;
            }

            // An adult gets null. A baby keeps an AdultTime already set, for example by
            // AnimalConstructionControl, or otherwise gets the full GrowDuration from now.
            _animal.Data.AdultTime = !_isBaby ? null : _animal.Data.AdultTime == null ? EpochTime.FromDelta(_animal.Template.GrowDuration) : _animal.Data.AdultTime;
            // Adults count as already rewarded, so only babies can later collect the grown reward.
            _animal.Data.AdultRewardGranted = !_isBaby;

            if (_userProduct.XpCount > 0)
            {
                // The statistic key is built from the lower-cased enclosure type, as
                // "animal_<type>_built".
                _statistics.IncrementStat("animal_" + _animal.Template.AllowedEnclosureType.ToString().ToLower() + "_built", 1);
            }

            base.ExecuteCommand();

            EnclosureDataProvider enclosure = _enclosure.GetModule<EnclosureDataProvider>();
            _animal.Data.EnclosureInstanceId = enclosure.Id;

            if (_isBaby)
            {
                _animal.Owner.GetModule<AnimalGrowthModule>().ChangeToBaby();
                _coroutineStarter.StartCoroutine(ShowEffect());
            }
            _enclosure.GetModule<AnimalsInEnclosureTrackerModule>().AddedAnimal();

            EnclosureContainerModule enclosureContainer = _enclosure.GetModule<EnclosureContainerModule>();

            var existingAnimals = enclosureContainer.GetContainedObjectsByModule<AnimalDataProvider>();
            int existingCount = existingAnimals.Count();
            int existingMaleCount = existingAnimals.Count((GameEntity e) => (e.GetModule<AnimalDataProvider>().Data.Gender == Gender.Male));
            // Counts are taken before the new animal registers. With 3 existing and 2 males, 2 > 1
            // gives female. With 2 existing and 1 male, or none at all, it gives male.
            if (existingMaleCount > (existingCount - existingMaleCount))
            {
                _animal.Data.Gender = Gender.Female;
            }
            else
            {
                _animal.Data.Gender = Gender.Male;
            }

            // Runs after the gender is chosen, so the visuals match it.
            _animal.Owner.GetModule<AnimalGrowthModule>().RefreshRenderState();

            // Registration comes after the counting above and before need resets, which then
            // include this animal.
            enclosureContainer.RegisterContainedEntity(_animal.Owner);

            // Reset needs of enclosure
            foreach (EnclosureNeedModule need in _enclosure.GetModules<EnclosureNeedModule>())
            {
                need.ResetNeed(_animal);
            }

            // Update validity of charges as new feedrange need could have been added.
            foreach (GameEntity entity in enclosureContainer.GetContainedObjectsByModule<IEnclosureObjectChargeModule>())
            {
                entity.GetModule<IEnclosureObjectChargeModule>().ValidateCharges();
            }

            if (existingCount > 0)
            {
                foreach (GameEntity animal in existingAnimals)
                {
                    animal.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob("default_happy"), true);
                }
            }
            else
            {
                // The first animal's cell centre becomes the only navigation seed. FollowPathJob
                // picks targets only among nodes reached by seeds.
                enclosureContainer.Owner.GetModule<EnclosureStageModule>().Stage.NavSeeds = new Vector2D[]{HordeBridge.V2(_entity.Owner.Spatial.Cell.CenterWorldPos())};
            }

            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("applause", null, false, false);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("enclosure_instance_id", _enclosure.GetModule<EnclosureDataProvider>().Id);
            // Sent after ExecuteCommand has assigned the balanced gender.
            data.Add("gender", _animal.Data.Gender);
        }

        public override string CommandName
        {
            get
            {
                return "createAnimalInEnclosure";
            }
        }

        public IEnumerator ShowEffect()
        {
            // Waits until the end of the frame. The effect is attached only if the renderer's
            // prefab instance exists by then.
            yield return new WaitForEndOfFrame();
            MeshRenderModule rend = _animal.Owner.Renderer as MeshRenderModule;
            if (rend.PrefabInstance != null)
            {
                var effect = new ParticleVisualEffect(Vector3.zero, Vector3.zero, "NewBornAnimalEffect_ingame", rend.PrefabInstance.transform);
                _messageBus.Publish(new EffectMessage(this, effect));
            }
        }
    }
}
