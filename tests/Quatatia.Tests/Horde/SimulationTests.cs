/*
 * Runs the Horde simulation on a flat 40 by 40 height grid centred on the origin, with synchronous
 * nav grid and trackers so that each AdvanceOnce completes a whole step. A walker is a Dwarf body
 * whose default state carries a constant analog input influence. The tests check that it moves
 * along that input and that a hardcore barricade across its way stops it short, with a contact
 * recorded.
 */
using Horde;
using Horde.Game;
using Horde.Game.Behavior;
using Horde.Game.Influence.Internal;
using Vectrics;
using Xunit;

namespace Quatatia.Tests.Horde
{
    public class SimulationTests
    {
        private static World CreateWorld()
        {
            var settings = new World.SimulationSettings
            {
                AsyncDynamicNavGrid = false,
                AsyncTrackers = false,
            };
            var world = new World(settings);
            world.HeightGrid = new ScalarGrid(new Rectangle2D(-20, -20, 40, 40), 1f);
            return world;
        }

        private static Grunt CreateWalker(World world, Vector2D position, Vector2D input)
        {
            var state = new DefaultGruntState();
            // The analog input is the only influence, so its direction alone sets where the body
            // walks.
            state.AddInfluence(new AnalogInputInfluence { Input = input });
            return world.CreateGrunt(BodyDescriptions.Dwarf, state, position);
        }

        [Fact]
        public void AStepMovesABodyUnderItsInfluence()
        {
            var world = CreateWorld();
            var grunt = CreateWalker(world, Vector2D.Zero, Vector2D.Right);

            world.AdvanceOnce();
            world.AdvanceOnce();

            Assert.Contains(grunt.Body, world.Scene.Bodies);
            // After two steps the walker must have moved along +x, in the direction of its input.
            Assert.True(grunt.Position.X > 0.001f, "moved " + grunt.Position);
            Assert.True(grunt.Body.Velocity.X > 0f);
            // The input has no y part, so y stays 0 to three decimal places.
            Assert.Equal(0f, grunt.Position.Y, 3);
            world.Destroy();
        }

        [Fact]
        public void ABodyWalkingIntoABarricadeIsStoppedByIt()
        {
            var world = CreateWorld();
            var wall = new Barricade(BarricadeDescriptions.Hardcore, new LineSegment2D(new Vector2D(3, -10), new Vector2D(3, 10)));
            world.AddBarricade(wall);
            var grunt = CreateWalker(world, Vector2D.Zero, Vector2D.Right);

            float furthest = 0f;
            // The furthest x over all 600 steps is kept, so a later bounce back cannot hide an
            // earlier pass into the wall.
            for (int i = 0; i < 600; i++)
            {
                world.AdvanceOnce();
                furthest = System.Math.Max(furthest, grunt.Position.X);
            }

            // The walker starts at x 0 and must get past 1.5, so the stop comes from the wall and
            // not from a failure to move.
            Assert.True(furthest > 1.5f, "walked to " + furthest);
            // The limit is the wall's x of 3 minus both inner radii, with 0.01 of slack.
            Assert.True(furthest < 3f - grunt.Body.InnerRadius - wall.InnerRadius + 0.01f, "passed into the barricade: " + furthest);
            // The body's contacts must list the wall as the other party.
            Assert.Contains(grunt.Body.Contacts, c => c.Other == wall);
            world.Destroy();
        }
    }
}
