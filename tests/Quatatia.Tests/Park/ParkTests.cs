/*
 * Three separate checks on park plumbing: the entity manager groups entities by the zoo type that
 * their template name module reports, the game object pool reuses a returned instance before it
 * makes a new one, and Reflection.CopyProperties refreshes an existing object from a newer one.
 */
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Scripts.UI;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Park
{
    public class ParkTests
    {
        /// <summary>
        /// Builds a one-cell entity at the origin; with a null type it gets no template name
        /// module.
        /// </summary>
        private static GameEntity CreateEntity(GameEntityType type)
        {
            var entity = new GameEntity();
            entity.Spatial = new SpatialModule(entity);
            entity.Spatial.Init(0, 0, new CellSet(0, 0, 1, 1), 0);
            if (type != null)
            {
                entity.AddModule(new TemplateNameProviderStubModule(type, "template"));
            }
            return entity;
        }

        [Fact]
        public void TheSimulationFindsEmployeesAndWasteByTheirZooType()
        {
            var manager = new EntityManager(new MessageBus());
            var keeper = CreateEntity(GameEntityTypeZoo.EMPLOYEES);
            var garbageman = CreateEntity(GameEntityTypeZoo.EMPLOYEES);
            var waste = CreateEntity(GameEntityTypeZoo.WASTE);
            var visitor = CreateEntity(null);
            // The entities are added in mixed order, and each type's list is expected in this
            // order, with keeper before garbageman.
            manager.AddEntities(new[] { keeper, waste, visitor, garbageman }, "GameObject");

            Assert.Equal(new[] { keeper, garbageman }, manager.GetEntitiesOfType(GameEntityTypeZoo.EMPLOYEES));
            Assert.Equal(new[] { waste }, manager.GetEntitiesOfType(GameEntityTypeZoo.WASTE));
            // An entity with no template name module counts as UNKNOWN.
            Assert.Equal(new[] { visitor }, manager.GetEntitiesOfType(GameEntityTypeZoo.UNKNOWN));
            Assert.Empty(manager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS));
            // ToString gives the type's name in lower case.
            Assert.Equal("enclosure_objects", GameEntityTypeZoo.ENCLOSURE_OBJECTS.ToString());
        }

        [Fact]
        public void APooledInstanceIsHandedOutAgainInsteadOfANewOne()
        {
            var pool = new GameObjectPool(null);
            var prefab = new GameObject("waste_bin");

            var first = pool.GetPrefabInstance(prefab);
            // Returning the instance deactivates it and keeps it for the next request.
            pool.ReturnPrefabInstanceToPool(first);
            Assert.False(first.activeSelf);

            var second = pool.GetPrefabInstance(prefab);
            // The pool is empty again, so the third request makes a new instance, named exactly
            // like the prefab.
            var third = pool.GetPrefabInstance(prefab);

            Assert.Same(first, second);
            Assert.True(second.activeSelf);
            Assert.NotSame(second, third);
            Assert.Equal("waste_bin", third.name);
        }

        /// <summary>
        /// Popularity has a private setter, so the test shows that CopyProperties also writes
        /// properties without a public setter.
        /// </summary>
        private class Template
        {
            public string Id { get; set; }

            public int Price { get; set; }

            public int Popularity { get; private set; }

            public void SetPopularity(int value)
            {
                Popularity = value;
            }
        }

        [Fact]
        public void ATemplateIsRefreshedInPlaceFromItsNewVersion()
        {
            var old = new Template { Id = "lion", Price = 100 };
            old.SetPopularity(5);
            var fresh = new Template { Id = "lion", Price = 250 };
            fresh.SetPopularity(20);

            // The source comes first and the target second: old keeps its identity and takes
            // fresh's values.
            Reflection.CopyProperties(fresh, old);

            Assert.Equal(250, old.Price);
            Assert.Equal(20, old.Popularity);
            Assert.Equal("lion", old.Id);
        }
    }
}
