/*
 * Checks how a Stage's fences and barricades divide its nav grid into the parts its nav seeds
 * reach, how a stage step stops a moving body at a fence, and how a StageManager steps only active
 * stages and links each stage to its owner entity.
 */
using System.Linq;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Scripts.Motion;
using Horde;
using Horde.Game;
using Vectrics;
using Xunit;

namespace Quatatia.Tests.Horde
{
    public class StageTests
    {
        [Fact]
        public void AFenceAcrossTheStageSplitsWhatTheNavSeedsReach()
        {
            var stage = new Stage(new Rectangle2D(0, 0, 10, 10));
            stage.CreateFence(new LineSegment2D(new Vector2D(5, 0), new Vector2D(5, 10)));
            stage.NavSeeds = new[] { new Vector2D(2, 5) };

            var near = stage.NavGrid.Sample(new Vector2D(1, 1));
            var across = stage.NavGrid.Sample(new Vector2D(8, 8));
            // Only the lowest bit of the sampled mask is tested, and exactly one seed is given.
            Assert.NotEqual(0, near.ReachableSeeds & 1);
            Assert.Equal(0, across.ReachableSeeds & 1);
        }

        [Fact]
        public void ANavSeedByTheFenceReachesTheEnclosuresInside()
        {
            // the grass enclosure's stage, fenced round, its animal on a cell by the east fence (a random cell at load)
            var region = new Rectangle2D(40, 21, 6, 4);
            var stage = new Stage(region);
            stage.CreateBarricadesAround(region);
            stage.NavSeeds = new[] { new Vector2D(45.5f, 22.5f) };

            // The seed sits near the east barricade and the sampled point near the west side, so
            // the seed must reach across the whole enclosed region.
            Assert.NotEqual(0, stage.NavGrid.Sample(new Vector2D(42.25f, 22.75f)).ReachedBySeeds & 1);
        }

        [Fact]
        public void AStageStepStopsABodyAtAFence()
        {
            var stage = new Stage(new Rectangle2D(0, 0, 10, 10));
            var fence = stage.CreateFence(new LineSegment2D(new Vector2D(5, 0), new Vector2D(5, 10)));
            var body = new Body(new BodyDesc("test", 0.5f, 0.8f, 100f), new Vector2D(3, 5));
            stage.Scene.Add(body);

            // Unhindered, 60 steps of 1/30 s at 4 units/s would carry the body 8 units, from x 3
            // to 11, well past the fence at x 5.
            for (int i = 0; i < 60; i++)
            {
                // Velocity is set again before every step, so the body keeps pushing against the
                // fence even if a collision changed it.
                body.Velocity = new Vector2D(4, 0);
                stage.Update(1f / 30f);
            }

            Assert.True(body.Center.X > 4f, "moved to " + body.Center);
            // The body may come no closer than both inner radii from the fence line at x 5, with
            // 0.01 of tolerance.
            Assert.True(body.Center.X < 5f - body.InnerRadius - fence.InnerRadius + 0.01f, "passed into the fence: " + body.Center);
        }

        [Fact]
        public void TheStageManagerStepsTheActiveStagesOnEachUpdate()
        {
            var manager = new StageManager();
            var active = new Stage(new Rectangle2D(0, 0, 10, 10));
            var inactive = new Stage(new Rectangle2D(0, 0, 10, 10)) { Active = false };
            var enclosure = new GameEntity();
            manager.RegisterStage(enclosure, active);
            manager.RegisterStage(new GameEntity(), inactive);
            var moving = new Body(new BodyDesc("test", 0.5f, 0.8f, 100f), new Vector2D(3, 5)) { Velocity = new Vector2D(1, 0) };
            var resting = new Body(new BodyDesc("test", 0.5f, 0.8f, 100f), new Vector2D(3, 5)) { Velocity = new Vector2D(1, 0) };
            active.Scene.Add(moving);
            inactive.Scene.Add(resting);

            // One step of 0.05 s at velocity 1 moves the active body by 0.05, while the inactive
            // body's X must stay at exactly 3.
            manager.TimedUpdate(0.05f);

            Assert.Same(active, manager.GetStageByEntity(enclosure));
            Assert.Same(enclosure, active.Owner);
            Assert.True(moving.Center.X > 3f);
            Assert.Equal(3f, resting.Center.X);
        }
    }
}
