/*
 * Checks the effect pipeline against services built fresh for each test. The constructor resets
 * the player loop, puts a new locator in the static instance, registers the bus, the prefab
 * repository and the pool, and adds one prefab to the repository. It then creates the manager and
 * gives it its two canvases. Dispose resets the loop again and clears the static locator, so
 * nothing carries into the next test of the shared collection.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Resource;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.ParkFx
{
    /// <summary>
    /// An effect message reaches the scene's effect manager, which starts the effect on its next frame under the
    /// canvas of the effect's layer; the effect's particles report it done when they have played.
    /// </summary>
    [Collection("Engine loop")]
    public class EffectTests : IDisposable
    {
        private readonly IMessageBus _bus;
        private readonly EffectManager _manager;

        public EffectTests()
        {
            PlayerLoop.Reset();
            var locator = new ServiceManager();
            ServiceLocator.Instance = locator;
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            locator.RegisterSingleton<PrefabRepository, PrefabRepository>();
            locator.RegisterSingleton<IGameObjectPool, GameObjectPool>();
            _bus = locator.GetService<IMessageBus>();

            // a loaded prefab: kept out of the scene as Unity keeps its assets
            var assets = new GameObject("assets");
            // The holder is made inactive, so the prefab under it stays inactive in the hierarchy
            // and its particle system does not play by itself; only copies placed under a canvas
            // run.
            assets.SetActive(false);
            var prefab = new GameObject("CompleteItemEffect");
            prefab.transform.SetParent(assets.transform);
            prefab.AddComponent<ParticleSystem>();
            prefab.AddComponent<ParticleSystemAutoDestroy>();
            // The name given here is the key the effect's prefab is looked up by; the shown copy
            // keeps that name, which the test checks.
            locator.GetService<PrefabRepository>().AddDefinition("CompleteItemEffect", prefab);

            _manager = new GameObject("Effects").AddComponent<EffectManager>();
            _manager.RootCanvasRect = new GameObject("IngameCanvas").AddComponent<RectTransform>();
            _manager.OverlayParent = new GameObject("OverlayCanvas").transform;
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            ServiceLocator.Instance = null;
        }

        [Fact]
        public void AnEffectMessageStartsTheEffectOnTheNextFrameUnderItsLayerAndItEndsWhenItsParticlesHavePlayed()
        {
            var effect = new CompleteItemEffect(new Vector3(3f, 4f, 0f));
            bool done = false;
            effect.SetOnDoneCallback(() => done = true);

            _bus.Publish(new EffectMessage(this, effect));
            // Parent is still null right after Publish, so the message is only queued and the
            // manager acts on it in a frame.
            Assert.Null(effect.Parent);

            PlayerLoop.Step();

            Assert.Same(_manager.RootCanvasRect, effect.Parent);
            Assert.Equal(1, _manager.RootCanvasRect.childCount);
            Transform shown = _manager.RootCanvasRect.GetChild(0);
            Assert.Equal("CompleteItemEffect", shown.name);
            // The copy is placed at the effect's own position, (3, 4, 0).
            Assert.Equal(new Vector3(3f, 4f, 0f), shown.position);
            Assert.False(done);

            // 6 * 30 = 180 frames; the callback is expected within them, once the particles have
            // played and the auto-destroy component acts.
            PlayerLoop.Run(6 * 30);

            Assert.True(done);
            Assert.False(shown.gameObject.activeSelf);
            // The copy ends inactive and detached from the canvas, so a finished effect leaves
            // nothing under the layer.
            Assert.Equal(0, _manager.RootCanvasRect.childCount);
        }
    }
}
