// Part of the Unity engine stand-in: WWW and WWWForm, the older HTTP interface: real HTTP (HttpClient);
// a coroutine waits for it with `yield return www`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly HttpTransfer _transfer = new HttpTransfer();

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Dictionary<string, string> sent = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            if (postData != null && HttpTransfer.ContentTypeOf(sent) == null)
            {
                sent["Content-Type"] = "application/x-www-form-urlencoded";
            }
            _transfer.Start(postData == null ? "GET" : "POST", url, postData, sent, 0, null);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _transfer.IsDone; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        /// <summary>
        /// Progress jumps from 0 to 1 on completion here; Unity's WWW reports the fraction
        /// downloaded.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public int bytesDownloaded
        {
            get { return isDone ? _transfer.Body.Length : 0; }
        }

        /// <summary>Null on success; the network failure, or "CODE REASON" when the server answered with an error.</summary>
        public string error
        {
            get { return _transfer == null ? null : _transfer.ErrorText(string.Empty); }
        }

        public byte[] bytes
        {
            get { return isDone ? _transfer.Body : new byte[0]; }
        }

        public string text
        {
            get { return isDone ? Encoding.UTF8.GetString(_transfer.Body) : string.Empty; }
        }

        public Dictionary<string, string> responseHeaders
        {
            // as in Unity, the header names are upper case ("SET-COOKIE")
            get { return isDone ? _transfer.ResponseHeaders.ToDictionary(h => h.Key.ToUpperInvariant(), h => h.Value) : new Dictionary<string, string>(); }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D result = new Texture2D(2, 2);
                result.LoadImage(bytes);
                return result;
            }
        }

        /// <summary>
        /// Dispose does nothing here, unlike Unity, where it halts an unfinished download and frees
        /// the object.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        /// <summary>The fields, url-encoded.</summary>
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Escape(f.Key) + "=" + Escape(f.Value)))); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        internal static string Escape(string s)
        {
            return Uri.EscapeDataString(s ?? string.Empty).Replace("%20", "+");
        }
    }

    /// <summary>Unity's bundle format is not read here: loading one gives null, as for a damaged bundle.</summary>
    public class AssetBundle : Object
    {
        private AssetBundle()
        {
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            Debug.LogWarning("AssetBundle.LoadFromMemory: asset bundles cannot be read by this player.");
            return null;
        }

        public Object[] LoadAllAssets(Type type)
        {
            return new Object[0];
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return new T[0];
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset
        {
            get { return null; }
        }

        public Object[] allAssets
        {
            get { return new Object[0]; }
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Always true in this stub; in Unity it is false until the cache has been initialised.
        /// </summary>
        public static bool ready
        {
            get { return true; }
        }
    }
}
