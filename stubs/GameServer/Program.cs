// Stand-in for the game's server: starts the JSON-RPC server on 127.0.0.1.
// Usage: GameServer [port] [--data DIR]   (port defaults to 5080, data to the "data" folder next to the program)
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 5080;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDir = args[++i];
                }
                else if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i]);
                }
                else if (!int.TryParse(args[i], out port))
                {
                    Console.Error.WriteLine("usage: GameServer [port] [--data DIR]");
                    return 2;
                }
            }

            var server = new Server(GameState.Load(dataDir));
            try
            {
                server.Start(port);
            }
            catch (System.Net.HttpListenerException e)
            {
                Console.Error.WriteLine("GameServer: cannot listen on 127.0.0.1:" + port + ": " + e.Message);
                return 1;
            }
            Console.WriteLine("Game server stand-in listening on " + server.Url + " (data: " + dataDir + ")");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
