/*
 * Agent module for animals that ties culling to the enclosure they live in. Setting
 * EnclosureEntity caches that entity's stage module. ShouldCull tests the stage bounds against the
 * camera planes, copies the result into the motion module's Cull flag and returns it. An animal
 * with no enclosure is therefore always culled.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace LorriRix.Quatatia.Modules.Animals.Modules
{
    public class AnimalAgentModule : AgentModule, IEnclosureObjectModule
    {
        private GameEntity _enclosureEntity;
        private EnclosureStageModule _stage;
        private AnimalMotionModule _motion;

        public GameEntity EnclosureEntity
        {
            get { return _enclosureEntity; }
            set
            {
                _enclosureEntity = value;
                _stage = _enclosureEntity == null ? null : _enclosureEntity.GetModule<EnclosureStageModule>();
            }
        }

        public AnimalAgentModule(IEnumerable<IAgentBehaviour> behaviours, AnimalMotionModule motion) : base(behaviours)
        {
            _motion = motion;
        }

        public override bool ShouldCull(Plane[] planes)
        {
            bool inFrustum = _stage != null ? GeometryUtility.TestPlanesAABB(planes, _stage.Stage.Bounds) : false;
            _motion.Cull = !inFrustum;
            return !inFrustum;
        }
    }
}
