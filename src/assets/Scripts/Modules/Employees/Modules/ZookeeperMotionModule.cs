/*
 * Motion for a zookeeper inside an enclosure. DummyZookeeperStrollBehaviour queues a
 * path-following job on the enclosure's stage whenever the agent's animator is in its default
 * state. ZookeeperMotionModule sets the agent state to enclosure when added to a stage and back to
 * default when removed. It ignores aim, push and clear calls, and forwards overrides and placement
 * to the visitor motion module on the same entity.
 */
using System;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Visitors;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Employees.Modules
{
    public class DummyZookeeperStrollBehaviour : IAgentBehaviour
    {
        public DummyZookeeperStrollBehaviour(ZookeeperMotionModule motionModule)
        {
            _motionModule = motionModule;
        }

        public void FillQueue(System.Collections.Generic.Queue<IBehaviourJob> animationJobs, GameEntity owner, float timePast, IAgentController ctrl)
        {
            // No job is queued unless the animator state is named default.
            if(ctrl.AAC.CurrentStateName != "default")
                return;

            var stage = _motionModule.EnclosureEntity.GetModule<EnclosureStageModule>();
            animationJobs.Enqueue(new Animals.Behaviours.FollowPathJob(_motionModule, stage.Stage));
        }

        public void ResetTime()
        {
        }

        private ZookeeperMotionModule _motionModule;
    }



    public class ZookeeperMotionModule : AbstractMotionModule, IDisposable
    {
        public ZookeeperMotionModule(IStageManager stageManager) : base(stageManager)
        {
        }

        protected override void OnAddedToStage()
        {
            base.OnAddedToStage();
            Owner.GetModule<AgentModule>().SetState("enclosure");
        }

        protected override void OnRemovedFromStage()
        {
            base.OnRemovedFromStage();
            Owner.GetModule<AgentModule>().SetState("default");
        }

        public override void Aim(Vector2D aim2D)
        { }

        public override void ClearExtrinsic()
        { }

        public override void ClearIntrinsic()
        { }

        public override void FollowExternalPush(Vector2D translation)
        { }

        /// <summary>
        /// Only direction and velocity reach the visitor motion module; the move vector and force
        /// are dropped.
        /// </summary>
        public override void Override(Vector2D move, float direction, float velocity, int force)
        {
            Owner.GetModule<VisitorMotionModule>().Override(direction, velocity);
        }

        protected override void LoadMotionConfig(UnityEngine.GameObject go)
        {
            // Fixed motion values are set here; the GameObject passed in is not read.
            AheadDistance = 3;
            External2Walk = 10;
            StopDistance = 0.5f;
            InnerRadius = 0.4f;
            OuterRadius = 0.7f;
            Mass = 23;
        }

        protected override void PlacementStarted()
        {
            // Resets the visitor motion to the neutral direction and velocity when placement
            // begins.
            Owner.GetModule<VisitorMotionModule>().Override(VisitorAnimatorState.Neutral.Direction, VisitorAnimatorState.Neutral.Velocity);
        }

        public void Dispose()
        {
            RemoveActor();
        }
    }
}
