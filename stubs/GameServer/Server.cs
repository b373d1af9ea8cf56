// Stand-in for the game's server: the HTTP side. Takes JSON-RPC POSTs at any path of http://127.0.0.1:PORT/
// (GET /cdn/... serves the files of the data folder's cdn folder), keeps the session in the PHPSESSID cookie the client sends back (as cookie or ?PHPSESSID=), and answers
// one request at a time from the game state.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        private readonly GameState _state;
        private readonly Rpc _rpc;
        private HttpListener _listener;
        private Thread _thread;

        public Server(GameState state)
        {
            _state = state;
            _rpc = new Rpc(state);
        }

        public string Url { get; private set; }

        public GameState State
        {
            get { return _state; }
        }

        public void Start(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener != null && _listener.IsListening)
            {
                _listener.Stop();
                _listener.Close();
            }
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (context.Request.HttpMethod == "GET")
                {
                    ServeFile(context.Request.Url.AbsolutePath, response);
                    return;
                }
                if (context.Request.HttpMethod != "POST")
                {
                    Write(response, 405, "text/plain", "The game server takes JSON-RPC requests by POST.");
                    return;
                }

                string body = ReadBody(context.Request);
                string session = context.Request.QueryString["PHPSESSID"];
                var cookie = context.Request.Cookies["PHPSESSID"];
                if (session == null && cookie != null)
                {
                    session = cookie.Value;
                }

                string answer;
                string newSession;
                lock (_state)
                {
                    answer = _rpc.Handle(body, session, out newSession);
                }
                if (newSession != null)
                {
                    response.AppendHeader("Set-Cookie", "PHPSESSID=" + newSession + "; path=/");
                }
                var accepted = context.Request.Headers["Accept-Encoding"];
                Write(response, 200, "application/json; charset=utf-8", answer, accepted != null && accepted.Contains("gzip"));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e);
                try
                {
                    Write(response, 500, "text/plain", e.Message);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// GET /cdn/PATH: the downloadable resources (the config's cdn/baseurl), from the data folder's cdn folder.
        /// </summary>
        private void ServeFile(string path, HttpListenerResponse response)
        {
            string relative = Uri.UnescapeDataString(path).TrimStart('/');
            string file = relative.StartsWith("cdn/", StringComparison.Ordinal) ? _state.DataFile(relative) : null;
            if (file == null || !File.Exists(file))
            {
                Write(response, 404, "text/plain", "not found: " + path);
                return;
            }
            var bytes = File.ReadAllBytes(file);
            response.StatusCode = 200;
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            Stream input = request.InputStream;
            if (string.Equals(request.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase))
            {
                input = new GZipStream(input, CompressionMode.Decompress);
            }
            using (var reader = new StreamReader(input, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, string text, bool gzip = false)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            if (gzip)
            {
                using (var packed = new MemoryStream())
                {
                    using (var zip = new GZipStream(packed, CompressionMode.Compress))
                    {
                        zip.Write(bytes, 0, bytes.Length);
                    }
                    bytes = packed.ToArray();
                }
                response.AddHeader("Content-Encoding", "gzip");
            }
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
