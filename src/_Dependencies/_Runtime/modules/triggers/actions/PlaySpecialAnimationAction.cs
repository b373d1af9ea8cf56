/*
 * Trigger action, read from JSON, that finds the first agent entity whose template name equals
 * AgentId and queues a job on its AgentModule: a SpecialAnimationJob when AnimationName is set,
 * otherwise a ChangeVisualStateJob with AnimationState. When RotationTargetId is set, it also
 * looks up the first park object whose template id matches. RotateAgentToEntity turns an agent
 * position and an entity position into a yaw angle in degrees.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Villagers;
using GalsaNia.Quatatia.Park;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
    [Serializable]
    public class PlaySpecialAnimationAction : VOAction {

        public PlaySpecialAnimationAction() {
             
        }

        /// <summary>
        /// AgentId is matched against template names, not entity ids.
        /// </summary>
        [JsonProperty("agent_id"), TypeConverter(typeof(SpeakerConverter))]
        public string AgentId { get; set; }

        [JsonProperty("animation_name")]
        public string AnimationName { get; set; }

        [JsonProperty("animation_state")]
        public string AnimationState { get; set; }

        [JsonProperty("rotation_target_entity")]
        public string RotationTargetId { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams) {
            GameEntity agent = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntities().FirstOrDefault(each => each.HasModule<AgentModule>() && each.HasModule<ITemplateNameProviderModule>() && each.GetModule<ITemplateNameProviderModule>().TemplateName == AgentId);
            
            if (!string.IsNullOrEmpty(RotationTargetId)) {
                var target = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntities().FirstOrDefault(each => each.HasModule<ParkObjectDataProvider>() && each.GetModule<ParkObjectDataProvider>().Template.Id == RotationTargetId);
                if (agent != null) {
                    if (!string.IsNullOrEmpty(AnimationName)) {
                        agent.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob(AnimationName));
                    }
                    else {
                        agent.GetModule<AgentModule>().AddBehaviourJob(new ChangeVisualStateJob(AnimationState));
                    }
                    
                }
            }
            else if (!string.IsNullOrEmpty(AnimationName)) {
                agent.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob(AnimationName));
            }
            else {
                agent.GetModule<AgentModule>().AddBehaviourJob(new ChangeVisualStateJob(AnimationState));
            }
        }

        private Vector3 RotateAgentToEntity(GameEntity agent, GameEntity entity) {
            var agentController = agent.GetModule<AgentModule>().Controller;

            var agentPos = new Vector2(agent.Spatial.X, agent.Spatial.Y);
            // The entity's centre cell is offset by half a cell (+0.5 on x, -0.5 on y) before the
            // direction is taken.
            var entityPos = new Vector2(entity.Spatial.CenterCell.X + 0.5f, entity.Spatial.CenterCell.Y - 0.5f);

            var dir = entityPos - agentPos;
            var angle = Mathf.Atan2(dir.y, dir.x);
            // Atan2 gives radians from the +x axis; adding 90 shifts the zero by a quarter turn,
            // and negatives wrap into 0 to 360. For example, (1, -1) gives -45 + 90 = 45, and (-1,
            // -1) gives -135 + 90 = -45, which wraps to 315.
            var r = angle * Mathf.Rad2Deg + 90;
            if (r < 0) {
                r = 360 + r;
            }
            // Only the Y (yaw) component is set.
            return new Vector3(0, r, 0);
        }
    }
}
