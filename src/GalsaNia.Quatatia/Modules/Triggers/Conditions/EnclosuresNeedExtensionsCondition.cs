/*
 * Task condition counting the enclosures in the main park that cannot take one more animal without
 * an extension. Progress is recomputed over all enclosures whenever an enclosure extended message
 * arrives. Init must run first, because it fetches the entity manager that CalcProgress uses.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using Assets.Quatatia.Modules.Enclosures.Messages;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Is fulfilled when the user has X enclosures that need an extension.")]
    public class EnclosuresNeedExtensionsCondition : VOCondition
    {
        IEntityManager _entityManager;

        public override string GetTaskText()
        {
            return Loca.Get("task_enclosure_extensions_needed");
        }

        protected override int CalcProgress()
        {
            var enclosures = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);

            int progress = 0;
            foreach (var enclosure in enclosures)
            {
                var animals = enclosure.GetModule<EnclosureContainerModule>().GetContainedModules<AnimalDataProvider>().ToList();
                // Empty enclosures are skipped, and so are enclosures that already hold the mate
                // limit, which is read from the first animal's template.
                if (animals.Count() == 0 || animals.Count() >= animals.First().Template.MaxMates)
                {
                    continue;
                }

                int currentOccupiedSpace = animals.Sum(animal => animal.Template.NeededSpace);
                // Adds the space of one more animal of the first animal's kind. Example: two
                // animals needing 3 each plus one more give 9, so an enclosure with space 9 or
                // less counts.
                currentOccupiedSpace += animals.First().Template.NeededSpace;
                if (currentOccupiedSpace >= enclosure.GetModule<EnclosureDataProvider>().Data.Space)
                {
                    progress++;
                }
            }

            return progress;
        }

        protected override void Init()
        {
            _entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Main.EntityManager;

            Subscribe(_bus.Subscribe<EnclosureExtendedMessage>(OnEnclosureExtended));
        }

        void OnEnclosureExtended(EnclosureExtendedMessage msg)
        {
            // The whole count is rebuilt from scratch rather than adjusted for the one extended
            // enclosure.
            RefreshProgress();
        }
    }
}
