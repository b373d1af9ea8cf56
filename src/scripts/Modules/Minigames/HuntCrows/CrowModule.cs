/*
 * Entity module for a minigame crow that places the crow on a free cell inside an enclosure and
 * handles the clicks that remove it. Each click lowers a counter that starts at three.
 * Intermediate clicks play a bounce tween, feathers and a sound; the last one publishes
 * CrowHuntedMessage, removes the entity and plays a final sound. Accelerate reuses the same click
 * path, so acceleration and manual clicks end the same way.
 */
using System.Linq;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using UnityEngine;
using Horde;

namespace GalsaNia.Quatatia.Modules.Minigames.HuntCrows
{
    public class CrowModule : IGameEntityModule, IEntityClickedModule
    {
        private IStageManager _stageManager;
        private IMessageBus _bus;
        private ISoundManager _soundManager;

        /// <summary>
        /// Clicks left before removal: the first click leaves 2 and plays kraehe_01, the second
        /// leaves 1 and plays kraehe_02, and the third reaches 0 and removes the crow.
        /// </summary>
        private int _neededClicks = 3;

        public CrowModule(IMessageBus bus, IStageManager stageManager, ISoundManager soundManager)
        {
            _stageManager = stageManager;
            _soundManager = soundManager;
            _bus = bus;
        }

        public GameEntity Owner { get; set; }

        public bool MoveToFreeSpace(GameEntity enclosure)
        {
            var stage = _stageManager.GetStageByEntity(enclosure);

            // Inner cells are tried in random order and the first free one wins; false is returned
            // when none is free.
            foreach (var cell in enclosure.GetModule<BorderModule>().InnerCells.Randomized())
            {
                // A cell is free when the enclosure is the only entity on it and no Body or
                // barricade lies within radius 2 of the cell centre in the stage scene.
                if (enclosure.EntityManager.GetEntitiesAt(cell).All(e => e == enclosure)
                    && !stage.Scene.Query<Body>(cell.CenterPos().V2(), 2f).Any()
                    && !stage.Scene.Query<Barricade>(cell.CenterPos().V2(), 2f, ObstacleType.Barricade).Any())
                {
                    Owner.Spatial.MoveTo(cell);
                    return true;
                }
            }

            return false;
        }

        public bool EntityClicked(bool ownPark)
        {
            _neededClicks--;

            var rendererModule = Owner.Renderer as MeshRenderModule;
            var obj = rendererModule.PrefabInstance;

            // Stops any running tween on the crow's prefab so a quick second click does not stack
            // scale tweens.
            LeanTween.cancel(obj);

            // remove crow
            if (_neededClicks == 0)
            {
                var burstEffect = new ParticleVisualEffect(Owner.Spatial.CenterCell.ToWorldPos(), Vector3.zero, "CleanDust");
                _bus.Publish(new EffectMessage(this, burstEffect));

                _bus.Publish(new CrowHuntedMessage(this, Owner.Spatial.Cell.ToWorldPos(), Owner));

                // sound
                _soundManager.PlaySound("kraehe_03");

                // Removal is announced on the bus before the entity manager drops the crow.
                _bus.Publish(new EntitiesRemovedMessage(this, Owner.Yield()));
                Owner.EntityManager.RemoveEntity(Owner);
            }
            else
            {
                // Pops the crow to 1.2 scale, then the completion callback eases it back to normal
                // scale.
                var tween = LeanTween.scale(obj, new Vector3(1.2f, 1.2f, 1.2f), 0.1f);
                tween.tweenType = LeanTweenType.easeOutElastic;
                tween.onComplete = () =>
                {
                    var tween1 = LeanTween.scale(obj, Vector3.one, 0.2f);
                    tween1.tweenType = LeanTweenType.easeOutBounce;
                };

                var effect = new ParticleVisualEffect(Owner.Spatial.CenterCell.ToWorldPos(), Vector3.zero, "CrowFeathers");
                _bus.Publish(new EffectMessage(this, effect));

                // sound
                if (_neededClicks == 2)
                {
                    _soundManager.PlaySound("kraehe_01");
                }
                else
                {
                    _soundManager.PlaySound("kraehe_02");
                }
            }

            // Always reports the click as handled.
            return true;
        }

        public void Accelerate()
        {
            if (_neededClicks > 0)
            {
                // Forcing the counter to 1 makes the following click the last, so the crow is
                // removed at once.
                _neededClicks = 1;
                EntityClicked(false);
            }
        }
    }
}
