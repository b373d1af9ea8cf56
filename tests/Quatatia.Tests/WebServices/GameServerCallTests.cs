/*
 * Runs a full round trip: a GameServer.Server is started on a free loopback port with state loaded
 * from the test output's data folder, and the client's real UniWebMessageQueue, living on a
 * GameObject, carries JSON-RPC calls to it. Answer pumps Unity frames and RemoteServices until a
 * call's callbacks fire or twenty seconds pass. The test validates the version, logs in, sends an
 * execution batch, then reads the user and the park back to check that the server applied it.
 * Dispose destroys the host, steps one more frame so Unity carries out the deferred destruction,
 * stops the server and clears the global locator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.WebServices.JsonRPC;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.WebServices
{
    /// <summary>
    /// Classes in this collection do not run in parallel, since they share ServiceLocator.Instance
    /// and the engine loop.
    /// </summary>
    [CollectionDefinition("Engine loop", DisableParallelization = true)]
    public class EngineLoopCollection
    {
    }

    /// <summary>
    /// Calls go from the client's message queue (UniWebMessageQueue, WebRequest) over loopback to the
    /// game-server stand-in and back to the calls that made them.
    /// </summary>
    [Collection("Engine loop")]
    public class GameServerCallTests : IDisposable
    {
        private class CoroutineHost : MonoBehaviour, ICoroutineStarter
        {
        }

        /// <summary>
        /// A JSON-RPC call of the test: the answer's result, or its error.
        /// </summary>
        private class RpcCall : AsyncCall<JToken>
        {
            private readonly string _method;

            public RpcCall(BaseService service, string method)
                : base(service, string.Empty)
            {
                _method = method;
            }

            public override void PrepareMessage(WebMessage message, params object[] parameters)
            {
                message.url = Service.BuildUrl(Url);
                // The method name goes in the post data, not the URL, and the request id ties the
                // answer to this message.
                message.currentPostData = new WebMessagePostData { source = Service.Name, method = _method, id = message.requestId, @params = parameters };
                message.BuildPostData();
            }

            public override void HandleResult(WebMessage message, string resultText)
            {
                // The whole response is parsed; a non-null error becomes a WebError, which Answer
                // asserts is absent, and otherwise the result token is passed on.
                var response = RemoteServices.Converter.DeserializeObject<JsonRpcResponse<JToken>>(resultText);
                if (response.error != null)
                {
                    FireError(new WebError { code = response.error.code, message = response.error.message });
                }
                else
                {
                    FireResult(response.result);
                }
            }
        }

        private class Command : IExecutionBatchTarget
        {
            public void ActionDone(ExecutionBatchResult result)
            {
            }

            public void ActionFailed(ExecutionBatchResult result)
            {
            }
        }

        private readonly GameServer.Server _server;
        private readonly GameObject _host;
        private readonly RemoteServices _remote;
        private readonly BaseService _user;

        public GameServerCallTests()
        {
            // Each test gets its own server with state freshly loaded, so one test's changes
            // cannot reach another.
            _server = new GameServer.Server(GameServer.GameState.Load(Path.Combine(AppContext.BaseDirectory, "data")));
            _server.Start(FreePort());

            var locator = new ServiceManager();
            ServiceLocator.Instance = locator;
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            _host = new GameObject("web");
            locator.RegisterInstance<ICoroutineStarter>(null, _host.AddComponent<CoroutineHost>());
            // The real queue is a component, so it only makes progress as Answer steps the player
            // loop.
            var queue = _host.AddComponent<UniWebMessageQueue>();

            _remote = new RemoteServices(queue, new JsonDotNetConverter());
            _remote.EndPoint = _server.Url;
            _user = new BaseService(_remote, "user");
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_host);
            PlayerLoop.Step();
            _server.Stop();
            ServiceLocator.Instance = null;
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system choose a free port; the listener is stopped at once
            // so the server can bind that port right after.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs the engine's frames and the remote services until the call is answered.
        /// </summary>
        private JToken Answer(RpcCall call, params object[] parameters)
        {
            JToken result = null;
            WebError error = null;
            bool answered = false;
            // Both callbacks set answered, so the loop ends on either outcome, and the asserts
            // below tell success from error.
            call.Call(r => { result = r; answered = true; }, e => { error = e; answered = true; }, parameters);
            var until = DateTime.UtcNow.AddSeconds(20);
            while (!answered && DateTime.UtcNow < until)
            {
                PlayerLoop.Step();
                // Each step passes the frame's delta time to RemoteServices so finished messages
                // are collected; the short sleep keeps the loop from spinning.
                _remote.TimedUpdate(Time.deltaTime);
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(answered, "no answer from the game server");
            Assert.Null(error);
            return result;
        }

        [Fact]
        public void TheClientLogsInAndItsBatchChangesThePlayersStateOnTheServer()
        {
            // The version check receives the MD5 sum of version, platform and salt joined in that
            // order.
            string version = EncodingUtils.GetMd5Sum("1.0" + "LinuxPlayer" + "YOUR_GAME_VERSION_SALT");
            Assert.True((bool)Answer(new RpcCall(_user, "validateVersion"), version, string.Empty, "LinuxPlayer"));
            // A fresh-install login; the test expects the answer's Auth field to be "1".
            Assert.Equal("1", (string)Answer(new RpcCall(_user, "loginAction"), "device-1", new ClientLoginData { Platform = "LinuxPlayer", Logintype = ClientLoginData.LoginType.freshinstall })["Auth"]);

            var batch = new ExecutionBatch("batch_lazy");
            // forced_id fixes the new decoration's id, so the response and the park can be checked
            // for it afterwards.
            batch.AddBatchAction(new ExecutionBatchEntry { Target = new Command(), Data = new Dictionary<string, object>
            {
                { "command_name", "createDecoration" }, { "prototype_id", "bench" }, { "cell_x", 3 }, { "cell_y", 4 }, { "forced_id", "bench-2" }
            } });
            // This update names an instance that does not exist, so its entry is expected to fail
            // while the batch as a whole is still answered.
            batch.AddBatchAction(new ExecutionBatchEntry { Target = new Command(), Data = new Dictionary<string, object>
            {
                { "command_name", "updateDecoration" }, { "instance_id", "no-such-bench" }, { "cell_x", 1 }, { "cell_y", 1 }
            } });
            var commands = new BaseService(_remote, "commands");
            JToken answer = null;
            // The delegate sends synchronously through Answer, so answer is already set when
            // Execute returns.
            batch.ExecutionDelegate = (b, output) => answer = Answer(new RpcCall(commands, "executeBatch"), output, b.Id);
            batch.Execute();

            var response = answer.ToObject<ExecuteBatchResponse>();
            Assert.Equal("batch_lazy", response.batch_id);
            // Results come back in entry order: the create succeeds and the update fails.
            Assert.Equal(new[] { true, false }, response.batch.ConvertAll(r => r.success));
            Assert.Equal("bench-2", response.batch[0].created_object_id);

            var user = Answer(new RpcCall(_user, "getUser"));
            // Placing the bench is expected to lower the default balance from 5000 by 50.
            Assert.Equal(5000 - 50, (int)user["Balance"]["balance_default"]);
            var park = Answer(new RpcCall(new BaseService(_remote, "park"), "getCompleteParkOfUser"), 0)["park"];
            // The park read back must hold bench-2 at the cell_x it was sent with.
            Assert.Contains(park["decoration"], d => (string)d["_id"] == "bench-2" && (int)d["cell_x"] == 3);
        }
    }
}
