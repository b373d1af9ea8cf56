/*
 * Checks text lookup: a localization part is fed straight into the utility service as if the
 * server had sent it, with a fake queue underneath so nothing is sent, and the localization then
 * fills in a text's parameters.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using Quatatia.Tests.WebServices;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Model
{
    [Collection("Engine loop")]
    public class LocalizationTests
    {
        [Fact]
        public void TextIsLookedUpByKeyWithItsParametersAndAKeyWithoutTextGivesTheKey()
        {
            var bus = new MessageBus();
            var locator = new ServiceManager();
            locator.RegisterInstance<IMessageBus>(null, bus);
            ServiceLocator.Instance = locator;
            new GameObject("cache").AddComponent<DBCache>();

            var util = new UtilService(new RemoteServices(new FakeMessageQueue(), new JsonDotNetConverter()));
            var loca = new Localization(util, bus, null);
            loca.Initialize();
            // The localization is initialized before the text arrives, so it must pick up texts
            // that are delivered later.
            util.getLocalizationPart.HandleResult(new WebMessage(),
                "{\"id\":1,\"result\":{\"loca\":{\"greeting\":\"Hello [name], you have $count coins\"}}}");

            // Parameters come as name/value pairs, and both the [name] and the $count placeholders
            // are replaced.
            Assert.Equal("Hello Ada, you have 3 coins", loca.GetString("greeting", "name", "Ada", "count", "3"));
            Assert.Equal("no_such_text", loca.GetString("no_such_text"));
        }
    }
}
