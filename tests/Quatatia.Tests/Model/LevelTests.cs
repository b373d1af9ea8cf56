/*
 * Checks that level templates parsed from a JSON array are found by experience and by level
 * number, and that a user level knows its next threshold and when the top level is reached.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.User.Level;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Model
{
    [Collection("Engine loop")]
    public class LevelTests
    {
        [Fact]
        public void LevelIsTheHighestWhoseExperienceIsReached()
        {
            var bus = new MessageBus();
            var locator = new ServiceManager();
            locator.RegisterInstance<IMessageBus>(null, bus);
            ServiceLocator.Instance = locator;
            new GameObject("cache").AddComponent<DBCache>();

            var provider = new UserLevelProvider(bus, null, new Systemlog(bus), null);
            // The templates come in the order 3, 1, 2, so the lookups below cannot rely on the
            // array's order.
            provider.GetRequest().ProcessResult(JToken.Parse(
                "[{\"_id\":\"l3\",\"level\":3,\"needed_xp\":250},{\"_id\":\"l1\",\"level\":1,\"needed_xp\":0},{\"_id\":\"l2\",\"level\":2,\"needed_xp\":100}]"));

            // 99 is under 100, so level 1; exactly 100 is already level 2; 5000 is past 250, the
            // highest threshold, so level 3.
            Assert.Equal(1, provider.GetLevelTemplateByXp(99).Level);
            Assert.Equal(2, provider.GetLevelTemplateByXp(100).Level);
            Assert.Equal(3, provider.GetLevelTemplateByXp(5000).Level);

            var level = new UserLevel(provider.GetLevelTemplateByLevel(2), 120, provider);
            // At level 2 with 120 experience, the next threshold is level 3's 250.
            Assert.Equal(250, level.NextLevelXp);
            Assert.False(level.MaxLevelReached);
            level.SetCurrentLevel(provider.GetLevelTemplateByLevel(3));
            Assert.True(level.MaxLevelReached);
        }
    }
}
