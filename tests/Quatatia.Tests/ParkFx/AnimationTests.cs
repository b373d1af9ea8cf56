/*
 * Each test builds a lion object whose auto animation controller holds eat, roar and a looping
 * sleep_loop for the sleep state, together with a Mecanim player and a clip stub, and the engine
 * loop is reset before and after. The tests advance time with PlayerLoop.Run, counted in frames,
 * and check results at frame counts around each clip's end or event time. The last test reads
 * animation entities from XML, apart from the controller.
 */
using System;
using System.Collections.Generic;
using Assets.Quatatia.Modules.Animation;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Scripts.Animations;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Unity.AnimationSystem.Config;
using GalsaNia.Unity.AnimationSystem.Events;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.ParkFx
{
    /// <summary>
    /// An animation played through the auto animation controller reports its end after its length in game time.
    /// </summary>
    [Collection("Engine loop")]
    public class AnimationTests : IDisposable
    {
        /// <summary>
        /// Has every animation and gives each a fresh 0.5-second clip named after it; the async
        /// load hands the clip over at once, so loading never waits a frame.
        /// </summary>
        private class Clips : IAnimationResourceProvider
        {
            public bool HasAnimation(AutoAnimationAnimConfig animation)
            {
                return true;
            }

            public AnimationClip GetAnimation(AutoAnimationAnimConfig animation)
            {
                return new AnimationClip { name = animation.Name, length = 0.5f };
            }

            public void LoadAnimationAsync(AutoAnimationAnimConfig animation, AnimationLoadedCallback onComplete)
            {
                onComplete(GetAnimation(animation));
            }
        }

        /// <summary>
        /// Records every animation event it receives, in order.
        /// </summary>
        private class Listener : IAnimationEventListener
        {
            public readonly List<AnimationEventConfig> Events = new List<AnimationEventConfig>();

            public void OnAnimationEvent(AnimationEventConfig animationEvent)
            {
                Events.Add(animationEvent);
            }
        }

        private readonly AutoAnimationController _controller;
        private readonly SimpleMecanimAnimationPlayer _player;

        public AnimationTests()
        {
            PlayerLoop.Reset();
            var animal = new GameObject("lion");
            _controller = animal.AddComponent<AutoAnimationController>();
            _controller.Animations.Add(new AutoAnimationAnimConfig { Id = 1, Name = "eat" });
            _controller.Animations.Add(new AutoAnimationAnimConfig { Id = 2, Name = "roar" });
            _controller.Animations.Add(new AutoAnimationAnimConfig { Id = 3, Name = "sleep_loop", State = "sleep", Length = 2f });
            _player = animal.AddComponent<SimpleMecanimAnimationPlayer>();
            _controller.Initialize(_player, new Clips(), new AnimationFilter());
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void AnAnimationReportsSuccessAfterItsClipsLength()
        {
            var results = new List<AnimationResult>();
            _controller.PlayAnimation("eat", results.Add);

            // Ten frames leave the 0.5-second clip unfinished with no result. Ten more frames end
            // it, report Success once and leave the player with no current animation.
            PlayerLoop.Run(10);
            Assert.Empty(results);
            Assert.Equal("eat", _player.CurrentAnimation.Name);

            PlayerLoop.Run(10);
            Assert.Equal(new[] { AnimationResult.Success }, results);
            Assert.Null(_player.CurrentAnimation);
        }

        [Fact]
        public void AnImmediateAnimationAbortsTheOneWaitingAndTheStateIsEnteredAfterIt()
        {
            var eat = new List<AnimationResult>();
            var roar = new List<AnimationResult>();
            var sleep = new List<AnimationResult>();
            _controller.PlayAnimation("eat", eat.Add);
            // The third argument plays roar at once and aborts eat before its clip ever ran; the
            // state change waits behind roar, so the state is still default.
            _controller.PlayAnimation("roar", roar.Add, true);
            _controller.SetVisualState("sleep", sleep.Add);
            Assert.Equal(new[] { AnimationResult.Abort }, eat);
            Assert.Equal("default", _controller.CurrentStateName);

            // Within 20 frames roar ends, the sleep state is entered and its looping clip plays.
            PlayerLoop.Run(20);
            Assert.Equal(new[] { AnimationResult.Success }, roar);
            Assert.Equal(new[] { AnimationResult.Success }, sleep);
            Assert.Equal("sleep", _controller.CurrentStateName);
            Assert.Equal("sleep_loop", _player.CurrentAnimation.Name);
        }

        [Fact]
        public void AnAnimationsEventReachesTheListenersOfItsObjectAtItsTime()
        {
            var hit = new AnimationEventConfig { Type = "hit", Time = 0.3f };
            // The event is added to roar's config before roar plays; at 0.3 seconds it falls after
            // frame 5 and by frame 11.
            _controller.GetAnimationConfig("roar").Events.Add(hit);
            _controller.gameObject.AddComponent<AnimationEventProvider>();
            var listener = new Listener();
            // The handler holding the listener sits on the controller's own object, beside the
            // event provider.
            _controller.gameObject.AddComponent<AnimationEventHandler>().Register(listener);

            // No result callback is passed, because only the event is checked here.
            _controller.PlayAnimation("roar", null);
            PlayerLoop.Run(5);
            Assert.Empty(listener.Events);
            PlayerLoop.Run(6);
            Assert.Equal(new[] { hit }, listener.Events);
        }

        [Fact]
        public void TheAnimationEntitiesReadFromXmlAreFoundByTheirId()
        {
            var database = new AnimationEntityDatabase(new MessageBus());
            // Property values stay as text: the float property reads back as the string 2.
            database.ParseXML("<entities><entity id=\"7\" systemname=\"lion\" type=\"actor\"><property key=\"speed\" value=\"2\" type=\"float\"/></entity></entities>");

            var lion = database.GetEntityById(7);
            Assert.Equal("lion", lion.SystemName);
            Assert.Equal("2", lion.Properties[0].Value);
            // An unknown id gives null.
            Assert.Null(database.GetEntityById(8));
        }
    }
}
