/*
 * Reads the shipped config, configures remote services over a fake queue and makes one version
 * check, so the queue shows the address and timeouts it got.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Games.Zoo2;
using GalsaNia.Quatatia.User;
using Quatatia.Tests.WebServices;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Resources
{
    public class ServiceConfigTests
    {
        [Fact]
        public void TheShippedConfigSendsTheServicesCallsToTheGameServerStandIn()
        {
            var config = new ServiceConfig();
            config.LoadConfig(UnityEngine.Resources.Load<TextAsset>("config").text);
            var queue = new FakeMessageQueue();
            var remote = new RemoteServices(queue, new JsonDotNetConverter());

            remote.Configure(config);
            new UserService(remote).ValidateVersion("1.0", "1", "android");

            // Sent[0] is the request from the version check at 304.
            Assert.Equal("http://127.0.0.1:5080/", queue.Sent[0].url);
            Assert.Equal(20, queue.Timeout);
            Assert.Equal(30, queue.MaxTimeout);
            Assert.False(queue.DebugSession);
        }
    }
}
