/*
 * Lets the player play with an animal. Holding the animal down focuses on its cell and starts a
 * petting input mode that is given this module. Touched counts touches down from three: the third
 * turns the animal's play need off, publishes PlayedWithAnimalMessage and resets the count.
 * PlayEffect sizes a charm particle effect to the animal's skinned mesh bounds and attaches it to
 * the animal's prefab.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Input;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Play
{
    public class AnimalPlayModule : IGameEntityModule, IEntityHeldDownHandler
    {
        private const int REQUIRED_TOUCHES_TO_PLAY = 3;

        private AnimalDataProvider _animal;
        private IMessageBus _messageBus;
        private float _lastTouchTime;
        private int _touchesLeft;

        /// <summary>
        /// Last measured mesh bounds; zero when the prefab has no skinned mesh renderer.
        /// </summary>
        Vector3 entitySize;

        DragDropManager _manager;
        IInputManager _inputManager;
        PinModule _pinModule;

        public GameEntity Owner { get; set; }

        public AnimalPlayModule(AnimalDataProvider animal, IMessageBus messageBus, IInputManager inputManager, PinModule pinModule)
        {
            _animal = animal;
            _messageBus = messageBus;

            _touchesLeft = REQUIRED_TOUCHES_TO_PLAY;

            _inputManager = inputManager;
            _pinModule = pinModule;
        }

        public void EntityHeldDown(Cell cell)
        {
            _messageBus.Publish(new FocusMessage(_animal.Owner.Spatial.Cell, this, true));

            // The focus message is sent before the petting mode starts, so the view is centred on
            // the animal first.
            _inputManager.StartInputMode(new PetAnimalInputMode(this, _inputManager, _messageBus));
        }

        /// <summary>
        /// Example: the count starts at 3, so touches two and three bring it to 1 and then 0, which
        /// fires the play completion and sets the count back to 3.
        /// </summary>
        private void Touched()
        {
            _touchesLeft--;

            if (_touchesLeft <= 0)
            {
                _animal.ToggleNeed(NeedType.Play, false, true);

                _messageBus.Publish(new PlayedWithAnimalMessage(this, _animal, true));

                MeshRenderModule mesh = (MeshRenderModule) _animal.Owner.Renderer;
                var skinnedMeshRenderer = mesh.PrefabInstance.GetComponentInChildren<SkinnedMeshRenderer>();

                if (skinnedMeshRenderer != null)
                {
                    entitySize = skinnedMeshRenderer.bounds.size;
                }
                else
                {
                    entitySize = Vector3.zero;
                }

                _touchesLeft = REQUIRED_TOUCHES_TO_PLAY;
            }
        }

        public void PlayEffect()
        {
            MeshRenderModule mesh = (MeshRenderModule)_animal.Owner.Renderer;
            var skinnedMeshRenderer = mesh.PrefabInstance.GetComponentInChildren<SkinnedMeshRenderer>();

            if (skinnedMeshRenderer != null)
            {
                entitySize = skinnedMeshRenderer.bounds.size;
            }
            else
            {
                entitySize = Vector3.zero;
            }

            // The effect is placed at zero offset and parented to the prefab transform, so it
            // follows the animal.
            var particleEffect = new ParticleVisualEffect(Vector3.zero, entitySize,
                "Charm_Effect02", mesh.PrefabInstance.transform);

            _messageBus.Publish(new EffectMessage(this, particleEffect));
        }
    }
}
