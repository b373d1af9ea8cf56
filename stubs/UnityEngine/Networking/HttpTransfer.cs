// Part of the Unity engine stand-in: the HTTP transfer behind UnityWebRequest and WWW, done with HttpClient.
// The answer is handed over on the player loop's thread (during a frame), as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class HttpTransfer
    {
        /// <summary>
        /// The shared client's 100-second limit applies to every request, including one whose
        /// timeoutSeconds is 0. In Unity's UnityWebRequest, a timeout of 0 means no limit at all.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        public long ResponseCode { get; private set; }

        public string ReasonPhrase { get; private set; }

        public byte[] Body { get; private set; } = new byte[0];

        public Dictionary<string, string> ResponseHeaders { get; private set; } = new Dictionary<string, string>();

        /// <summary>Set when no answer came (no connection, timeout, bad address).</summary>
        public string NetworkError { get; private set; }

        public bool IsDone { get; private set; }

        /// <summary>Starts the request; onDone runs on the player loop's thread once the answer is in.</summary>
        public void Start(string method, string url, byte[] body, IDictionary<string, string> headers, int timeoutSeconds, Action onDone)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                    {
                        if (body != null)
                        {
                            request.Content = new ByteArrayContent(body);
                        }
                        foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>())
                        {
                            if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(header.Key);
                                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                        }
                        Task<HttpResponseMessage> send = Client.SendAsync(request);
                        if (timeoutSeconds > 0 && await Task.WhenAny(send, Task.Delay(TimeSpan.FromSeconds(timeoutSeconds))) != send)
                        {
                            throw new TimeoutException("Request timeout");
                        }
                        using (HttpResponseMessage response = await send)
                        {
                            byte[] content = await response.Content.ReadAsByteArrayAsync();
                            Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
                            {
                                responseHeaders[h.Key] = string.Join(", ", h.Value);
                            }
                            PlayerLoop.Post(() =>
                            {
                                ResponseCode = (long)response.StatusCode;
                                ReasonPhrase = response.ReasonPhrase;
                                Body = content;
                                ResponseHeaders = responseHeaders;
                                Finish(onDone);
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    string message = e is TimeoutException || e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
                    PlayerLoop.Post(() =>
                    {
                        NetworkError = message;
                        Finish(onDone);
                    });
                }
            });
        }

        /// <summary>Null until done and on success; the network failure, or statusPrefix + "CODE REASON"
        /// when the server answered with an error.</summary>
        public string ErrorText(string statusPrefix)
        {
            if (!IsDone)
            {
                return null;
            }
            if (NetworkError != null)
            {
                return NetworkError;
            }
            return ResponseCode >= 400 ? statusPrefix + ResponseCode + " " + ReasonPhrase : null;
        }

        private void Finish(Action onDone)
        {
            IsDone = true;
            onDone?.Invoke();
        }

        internal static string ContentTypeOf(IDictionary<string, string> headers)
        {
            return headers?.FirstOrDefault(h => string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)).Value;
        }
    }
}
