/*
 * Tests the entity manager's lookups and lifecycle. Entities added in bulk are found by id, by
 * type, by the cells they occupy and by render layer, and the cell lookup follows moves. Adding
 * and removing publish EntitiesAdded and EntitiesRemoved messages on the bus and dispose removed
 * entities, while the silent manager publishes nothing. An agent whose job removes its own entity
 * during Advance ends up disposed and ownerless. A publisher module turns spatial moves and turns
 * into bus messages. CreateEntity builds every test entity the same way: a renderer holding a
 * layer, a spatial module with a rectangular shape at a cell, and a type stub.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Park;
using GalsaNia.Scripts.UI;
using GalsaNia.Unity.AnimationSystem;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Game
{
    public class EntityManagerTests
    {
        /// <summary>
        /// The manager reads and writes Layer here. An entity added with no layer takes the default
        /// passed to AddEntities, and one with a layer keeps it.
        /// </summary>
        private class LayerRenderModule : IRenderModule
        {
            public GameEntity Owner { get; set; }

            public string SpriteName { get; set; }

            public string Layer { get; set; }

            public string State { get; set; }
        }

        /// <summary>
        /// This controller does nothing: it is always initialized, has no animation controller and
        /// ignores every animation or look call, so a job can run without a scene.
        /// </summary>
        private class Controller : IAgentController
        {
            public GameEntity Entity { get; set; }

            public bool Initialized
            {
                get { return true; }
            }

            public AutoAnimationController AAC
            {
                get { return null; }
            }

            public void PlaySpecialAnimation(string animationName, AnimationCompleteCallback callback = null, bool immediately = false, bool crossFade = false)
            {
            }

            public void SetVisualState(string visualState, AnimationCompleteCallback callback = null)
            {
            }

            public void AbortCurrentAnimation(float fadeTime = 0.0f)
            {
            }

            public void LookAt(Vector3 target)
            {
            }

            public void LookAt(Vector3 target, System.Action callback)
            {
            }
        }

        // a visitor's last job: it leaves the park (as LeaveParkJob does on reaching the exit)
        private class LeaveJob : IBehaviourJob
        {
            /// <summary>
            /// DoneForced is never set in these tests, so IsDone stays false and the job keeps
            /// being updated until its entity is gone.
            /// </summary>
            public bool DoneForced { get; set; }

            public bool JobStarted { get; set; }

            public void Start(GameEntity entity, IAgentController controller)
            {
                JobStarted = true;
            }

            public void Stop(GameEntity entity, IAgentController controller)
            {
            }

            public bool IsDone(GameEntity entity, IAgentController controller)
            {
                return DoneForced;
            }

            public void Update(GameEntity entity, IAgentController controller, float dtime)
            {
                // The job removes its own entity from inside Update. The asserts below then
                // require the agent to lose its owner and the manager to be left empty.
                entity.EntityManager.RemoveEntity(entity);
            }
        }

        /// <summary>
        /// This bus is shared by the manager and the subscriptions of one test. xUnit creates a new
        /// instance of the class for each test, so subscriptions do not carry over between tests.
        /// </summary>
        private readonly MessageBus _bus = new MessageBus();

        private static GameEntity CreateEntity(GameEntityType type, int x, int y, int width, int height, string layer = null)
        {
            var entity = new GameEntity();
            entity.Renderer = new LayerRenderModule { Layer = layer };
            entity.Spatial = new SpatialModule(entity);
            // The shape is a width by height rectangle from the entity's cell (x, y).
            entity.Spatial.Init(x, y, new CellSet(0, 0, width, height), 0);
            // The stub supplies the entity's type, which the type lookups read. An entity without
            // it reports UNKNOWN.
            entity.AddModule(new TemplateNameProviderStubModule(type, "template"));
            return entity;
        }

        [Fact]
        public void EntitiesAreFoundByIdTypeAndCell()
        {
            var manager = new EntityManager(_bus);
            var animal = CreateEntity(GameEntityTypeZoo.ANIMALS, 5, 5, 1, 1);
            var enclosure = CreateEntity(GameEntityTypeZoo.ENCLOSURES, 4, 4, 3, 3, "GameObject");
            var ground = CreateEntity(GameEntityTypeZoo.GROUNDS, 0, 0, 8, 8, "Ground");
            // "GameObject" is the layer given to entities whose renderer has none yet, which here
            // is only the animal.
            manager.AddEntities(new[] { animal, enclosure, ground }, "GameObject");

            Assert.Same(animal, manager.GetEntity(animal.Id));
            Assert.Equal(new[] { animal }, manager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS));
            Assert.Equal(GameEntityTypeZoo.ENCLOSURES, manager.GetGameEntityType(enclosure));
            Assert.Equal(GameEntityTypeZoo.UNKNOWN, manager.GetGameEntityType(new GameEntity()));
            // Cell (5,5) lies inside all three entities: the animal at (5,5), the enclosure over
            // 4..6 and the ground over 0..7. They come back in the order they were added.
            Assert.Equal(new[] { animal, enclosure, ground }, manager.GetEntitiesAt(Cell.GetCell(5, 5)));
            // The layer query at that cell returns only the entity on the Ground layer.
            Assert.Equal(new[] { ground }, manager.GetLayerEntitiesAt(Cell.GetCell(5, 5), "Ground"));
            // The non-ground query returns the same cell's entities minus the ground.
            Assert.Equal(new[] { animal, enclosure }, manager.GetNonGroundEntitiesAt(Cell.GetCell(5, 5)));
            Assert.Equal("GameObject", animal.Renderer.Layer);
            Assert.Equal("Ground", ground.Renderer.Layer);
            // Adding sets each entity's back-reference to its manager. LeaveJob uses it to remove
            // its own entity.
            Assert.Same(manager, animal.EntityManager);

            // Moving through the spatial module updates the cell lookup. The animal leaves (5,5)
            // and appears at (7,7), which the ground also covers.
            animal.Spatial.MoveTo(Cell.GetCell(7, 7));

            Assert.Equal(new[] { enclosure, ground }, manager.GetEntitiesAt(Cell.GetCell(5, 5)));
            Assert.Equal(new[] { animal, ground }, manager.GetEntitiesAt(Cell.GetCell(7, 7)));
        }

        [Fact]
        public void AddingAndRemovingArePublishedAndRemovedEntitiesAreDisposed()
        {
            var manager = new EntityManager(_bus);
            var added = new List<GameEntity>();
            var removed = new List<GameEntity>();
            _bus.Subscribe<EntitiesAddedMessage>(m => added.AddRange(m.Entities));
            _bus.Subscribe<EntitiesRemovedMessage>(m => removed.AddRange(m.Entities));
            var first = CreateEntity(GameEntityTypeZoo.DECORATIONS, 1, 1, 1, 1);
            var second = CreateEntity(GameEntityTypeZoo.DECORATIONS, 2, 2, 1, 1);

            manager.AddEntities(new[] { first, second });
            // Adding an entity that is already present publishes nothing more, so first appears
            // only once in the added list.
            manager.AddEntity(first);
            manager.RemoveEntity(first);

            Assert.Equal(new[] { first, second }, added);
            Assert.Equal(new[] { first }, removed);
            // Removal disposes the entity and drops it from the id and type lookups.
            Assert.True(first.Disposed);
            Assert.Null(manager.GetEntity(first.Id));
            Assert.Equal(new[] { second }, manager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS));
        }

        [Fact]
        public void SilentEntityManagerPublishesNothing()
        {
            // This manager adds, finds and removes entities like EntityManager, but publishes
            // nothing.
            var manager = new SilentEntityManager(_bus);
            var messages = new List<IMessage>();
            // The handler is registered for IMessage to collect messages of any type.
            _bus.Subscribe<IMessage>(messages.Add);
            var entity = CreateEntity(GameEntityTypeZoo.BUILDINGS, 1, 1, 2, 2);

            manager.AddEntity(entity);
            // The 2 by 2 building at (1,1) covers 1..2 on both axes, so (2,2) finds it.
            Assert.Equal(new[] { entity }, manager.GetEntitiesAt(Cell.GetCell(2, 2)));
            manager.RemoveEntity(entity);

            Assert.Empty(messages);
            Assert.Empty(manager.GetEntities());
        }

        [Fact]
        public void AnAgentWhoseJobTakesItOutOfTheParkIsDisposedAndAdvancesNoMore()
        {
            var manager = new EntityManager(_bus);
            var visitor = CreateEntity(GameEntityTypeZoo.UNKNOWN, 1, 1, 1, 1, "Agent");
            var agent = new AgentModule() { Controller = new Controller() };
            visitor.AddModule(agent);
            manager.AddEntity(visitor);
            // The job is queued after the entity was added, so the entity already has a manager to
            // remove itself from.
            agent.AddBehaviourJob(new LeaveJob());

            // Advancing more than once checks that calls made after the job removed the entity
            // neither fail nor continue the job.
            agent.Advance(0.1f);
            agent.Advance(0.1f);
            agent.Advance(0.1f);

            Assert.True(visitor.Disposed);
            // Disposal also clears the agent module's owner.
            Assert.Null(agent.Owner);
            Assert.Empty(manager.GetEntities());
        }

        [Fact]
        public void SpatialChangesArePublishedByThePublisherModule()
        {
            var entity = CreateEntity(GameEntityTypeZoo.BUILDINGS, 1, 1, 2, 1);
            // The publisher module republishes this entity's spatial changes on the shared bus.
            entity.AddModule(new SpatialStatePublisherModule(_bus));
            var moved = new List<EntityMovedMessage>();
            var rotated = new List<EntityRotatedMessage>();
            _bus.Subscribe<EntityMovedMessage>(moved.Add);
            _bus.Subscribe<EntityRotatedMessage>(rotated.Add);

            // The move from (1,1) to (3,1) yields one message carrying both cells and the cells
            // occupied before the move: (1,1) and (2,1).
            entity.Spatial.MoveTo(Cell.GetCell(3, 1));
            // Setting Rotation turns the shape. After 90 degrees the 2 by 1 row at (3,1) occupies
            // (3,1) and (3,2).
            entity.Spatial.Rotation = 90f;

            Assert.Equal(Cell.GetCell(1, 1), moved.Single().Old);
            Assert.Equal(Cell.GetCell(3, 1), moved.Single().New);
            Assert.Equal(new[] { Cell.GetCell(1, 1), Cell.GetCell(2, 1) }, moved.Single().OldOccupiedCells.OrderBy(c => c));
            Assert.Same(entity, rotated.Single().Entity);
            Assert.Equal(new[] { Cell.GetCell(3, 1), Cell.GetCell(3, 2) }, entity.Spatial.OccupiedCells.OrderBy(c => c));
        }
    }
}
