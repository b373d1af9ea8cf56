/*
 * Completes the Play need for an enclosure. It grants XP equal to the number of animals multiplied
 * by the play-need XP from the first animal's template. It then resets the need and publishes a
 * TogglePlayUIMessage that hides the play UI. The enclosure id goes into the transfer data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Play
{
    public class PlayWithAnimalsCommand : AbstractCommand
    {
        private EnclosureDataProvider _enclosure;
        private EnclosureNeedPlayModule _needModule;

        public PlayWithAnimalsCommand(EnclosureDataProvider enclosure)
        {
            _enclosure = enclosure;
            _needModule = enclosure.Owner.GetModule<EnclosureNeedPlayModule>();
        }

        public override string CommandName
        {
            get { return "playWithAnimals"; }
        }

        protected override void ExecuteCommand()
        {
            var currAnimals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
            // Needs at least one animal in the enclosure, because FirstOrDefault would give null
            // otherwise.
            var firstAnimalModule = currAnimals.FirstOrDefault().GetModule<AnimalDataProvider>();
            // Example: 3 animals whose template Play need is worth 5 XP grant 15 XP.
            var xp = currAnimals.Count() * firstAnimalModule.Template.Needs.FirstOrDefault(n => n.NeedType == _needModule.NeedType).Xp;

            ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(xp, _enclosure.Owner.Spatial.Cell.ToWorldPos());
            _needModule.ResetNeed(firstAnimalModule);

            // PlayWidget reacts to this by hiding itself and despawning the ball.
            _messageBus.Publish(new TogglePlayUIMessage(this, false, _enclosure));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _enclosure.Id);
        }
    }
}
