// Part of the Unity engine stand-in: UnityWebRequest and its download handlers: real HTTP (HttpClient);
// a coroutine waits for it with `yield return request.Send()`.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private HttpTransfer _transfer;
        private UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }

        public string method { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        /// <summary>
        /// useHttpContinue and chunkedTransfer are only stored in this stub and never change the
        /// request, whereas Unity uses them to send the Expect: 100-continue header and to upload
        /// in chunks.
        /// </summary>
        public bool useHttpContinue { get; set; } = true;

        public bool chunkedTransfer { get; set; }

        public int timeout { get; set; }

        public bool isDone
        {
            get { return _transfer != null && _transfer.IsDone; }
        }

        public bool isNetworkError
        {
            get { return isDone && _transfer.NetworkError != null; }
        }

        public bool isHttpError
        {
            get { return isDone && _transfer.NetworkError == null && responseCode >= 400; }
        }

        public long responseCode
        {
            get { return isDone ? _transfer.ResponseCode : -1; }
        }

        /// <summary>Null on success; the network failure, or "HTTP/1.1 CODE REASON" on an HTTP error.</summary>
        public string error
        {
            get { return _transfer == null ? null : _transfer.ErrorText("HTTP/1.1 "); }
        }

        /// <summary>
        /// Progress here jumps from 0 to 1 when the transfer ends, whereas Unity reports the
        /// fraction transferred so far.
        /// </summary>
        public float downloadProgress
        {
            get { return isDone ? 1f : 0f; }
        }

        public float uploadProgress
        {
            get { return isDone ? 1f : 0f; }
        }

        public ulong downloadedBytes
        {
            get { return isDone ? (ulong)_transfer.Body.Length : 0; }
        }

        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send returns the first operation here; Unity throws
            // InvalidOperationException for a request already sent.
            if (_operation != null)
            {
                return _operation;
            }
            _operation = new UnityWebRequestAsyncOperation(this);
            _transfer = new HttpTransfer();
            Dictionary<string, string> headers = new Dictionary<string, string>(_headers);
            if (uploadHandler != null && uploadHandler.contentType != null && !headers.ContainsKey("Content-Type"))
            {
                headers["Content-Type"] = uploadHandler.contentType;
            }
            _transfer.Start(method, url, uploadHandler?.data, headers, timeout, () =>
            {
                downloadHandler?.Receive(_transfer.Body);
                _operation.Complete();
            });
            return _operation;
        }

        /// <summary>
        /// Abort does nothing in this stub, so the transfer runs on to its end; in Unity it halts
        /// the request.
        /// </summary>
        public void Abort()
        {
        }

        /// <summary>
        /// Disposing frees nothing here, unlike Unity, which releases the request and, by default,
        /// its handlers.
        /// </summary>
        public void Dispose()
        {
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UploadHandlerRaw upload = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            UploadHandlerRaw upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWWForm.Escape(postData))) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        /// <summary>
        /// version and crc are ignored here; Unity uses them for caching and to check the bundle's
        /// checksum.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        private byte[] _data;

        public byte[] data
        {
            get { return _data; }
        }

        public string text
        {
            get { return _data == null ? null : Encoding.UTF8.GetString(_data); }
        }

        public bool isDone
        {
            get { return _data != null; }
        }

        internal virtual void Receive(byte[] body)
        {
            _data = body;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>The picture's size is read (PNG); its pixels stay blank.</summary>
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            Texture2D result = new Texture2D(2, 2);
            texture = result.LoadImage(body) ? result : null;
        }
    }

    /// <summary>Unity's bundle format is not read here: the bundle is null, as for a bundle that does not load.</summary>
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public DownloadHandlerAssetBundle(string url, uint crc)
        {
        }

        public AssetBundle assetBundle
        {
            get { return isDone ? AssetBundle.LoadFromMemory(data) : null; }
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
