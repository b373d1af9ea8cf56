/*
 * Spot on an enclosure object where an animal walks in and plays an interaction animation,
 * optionally in step with the object's own animation controller. ExecuteAction stores the
 * interaction in fields, can snap the animal into place and change its visual state, and queues a
 * lerp job to the interaction position. When the lerp finishes, onMoved queues either a slave
 * animation or a special animation. _onDone restores the body's external influence and calls the
 * caller's callback. The fields hold one interaction at a time, so a new ExecuteAction overwrites
 * them.
 */
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Agents;
using Horde.Game.Tracking;
using Horde.Game;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.PathNetwork;
using System;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Unity.AnimationSystem.Config;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public class EnclosureObjectAnimalActionSpot : WorldActionSpot
    {

        [Tooltip("Animation to use if the entity is a baby animal (if available).")]
        public string BabyAnimation;

        [Tooltip("Set Animation Controller of Enclosure Object here to enable animation slaving.")]
        public AutoAnimationController AnimationController;

        /// <summary>
        /// Per-interaction state, filled by ExecuteAction and read by onMoved and _onDone.
        /// </summary>
        private GameEntity _entity;
        private Action _onDoneAction;
        private AgentModule _agent;
        private string _useAnimation;

        /// <summary>
        /// When the agent's controller has the chosen animation, the position is the spot plus its
        /// forward direction times the animation's "Offset" property (default 0). For example, an
        /// offset of 0.5 gives half a unit ahead of the spot. Otherwise the base position is used.
        /// </summary>
        public override Vector3 CalcInteractionPos(IAgentController controller, GameEntity entity)
        {
            string animation = DetermineAnimation(controller, entity);

            if (controller.AAC.HasAnimation(animation))
            {
                var animationItem = controller.AAC.GetAnimation(animation);
                float offset = animationItem.Config.Properties.GetProperty<float>("Offset", 0f);
                Vector3 posModifier = this.transform.forward * offset;
                return this.transform.position + posModifier;
            }
            else
            {
                return base.CalcInteractionPos(controller, entity);
            }
        }

        /// <summary>
        /// Returns an empty string when the animal overrides need behaviour or the controller lacks
        /// the fitting clip. Babies use BabyAnimation and all others use Animation.
        /// </summary>
        private string DetermineAnimation(IAgentController controller, GameEntity entity)
        {
            if (entity.GetModule<AnimalDataProvider>().OverrideNeedBehaviour)
                return string.Empty;

            var growth = entity == null ? null : entity.GetModule<AnimalGrowthModule>();
            string animation = String.Empty;
            if (growth != null && growth.IsBaby)
            {
                if (controller.AAC.HasAnimation(BabyAnimation))
                {
                    animation = BabyAnimation;
                }
            }
            else
            {
                if (controller.AAC.HasAnimation(Animation))
                {
                    animation = Animation;
                }
            }
            return animation;
        }

        public override void ExecuteAction(GameEntity entity, Action onDone = null)
        {
            // On an inactive spot the callback runs at once, and no state is stored or changed.
            if (!this.gameObject.activeInHierarchy)
            {
                if (onDone != null)
                {
                    onDone();
                }
                return;
            }
            _entity = entity;
            _onDoneAction = onDone;
            _agent = _entity.GetModule<AgentModule>();
            _useAnimation = DetermineAnimation(_agent.Controller, _entity);
            Vector3 interactionPosition = CalcInteractionPos(_agent.Controller, _entity);

            // External forces are ignored for the whole interaction; _onDone turns this back off.
            _entity.GetModule<AnimalMotionModule>().Body.IgnoreExternal = true;

            // With a State set, the animal is snapped to the interaction position, faces a point
            // one unit ahead of the spot, and gets a visual state job.
            if (!String.IsNullOrEmpty(State))
            {
                _agent.Controller.AAC.transform.position = interactionPosition;
                _agent.Controller.AAC.transform.LookAt(this.transform.position + this.transform.forward);
                _entity.GetModule<AgentModule>().AddBehaviourJob(new ChangeVisualStateJob(State));
            }
            // With an animation, the animal lerps into place and onMoved continues; without one,
            // the interaction finishes at once through _onDone.
            if (!String.IsNullOrEmpty(_useAnimation))
            {
                _entity.GetModule<AgentModule>().AddBehaviourJob(new LerpToPositionJob(interactionPosition, onMoved, this));
            }
            else
            {
                _onDone();
            }
        }

        private void onMoved()
        {
            // Finishes without animating if the spot was deactivated while the animal was moving.
            if (!this.gameObject.activeInHierarchy)
            {
                _onDone();
                return;
            }
            var aac = _agent.Controller.AAC;
            var config = aac.GetAnimationConfig(_useAnimation);
            _agent.Controller.AAC.transform.position = CalcInteractionPos(_agent.Controller, _entity);
            AutoAnimationAnimConfig masterConfig;
            // The "MasterAnimation" property (default 0) names an animation id on the object's
            // controller. The slave job is used only when a controller is assigned and has that
            // id.
            if (AnimationController != null && AnimationController.HasAnimation(config.Properties.GetProperty<int>("MasterAnimation", 0)))
            {
                masterConfig = AnimationController.GetAnimationConfigById(config.Properties.GetProperty<int>("MasterAnimation", 0));
                _entity.GetModule<AgentModule>().AddBehaviourJob(new SlaveAnimationJob(masterConfig.Name, AnimationController, _onDone, false, this.transform.position + this.transform.forward, true));
            }
            else
            {
                _entity.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob(_useAnimation, _onDone, false, this.transform.position + this.transform.forward, true));
            }
        }

        /// <summary>
        /// Checks for a motion module before re-enabling external forces, then invokes the stored
        /// callback.
        /// </summary>
        void _onDone()
        {
            if (_entity != null && _entity.HasModule<AnimalMotionModule>())
            {
                _entity.GetModule<AnimalMotionModule>().Body.IgnoreExternal = false;
            }
            if (_onDoneAction != null)
            {
                _onDoneAction();
            }
        }

        /// <summary>
        /// Only an unoccupied spot accepts an entity, and only one with an AnimalDataProvider.
        /// </summary>
        public override bool MayInteract(GameEntity entity)
        {
            return !Occupied && entity.HasModule<AnimalDataProvider>();
        }
    }
}
