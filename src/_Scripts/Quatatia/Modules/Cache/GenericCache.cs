/*
 * Keeps a disk cache of binary-serialized objects under Application.persistentDataPath/DataCache,
 * with one folder per table and one file per entry named by the MD5 of its identifier. Callers
 * queue objects with Insert, then flush them with WriteCacheNow or by running WriteCacheAsync as a
 * coroutine. After a flush, SetVersion records CacheVersionKey and Bootstrap.GameVersion in
 * PlayerPrefs. Reads go through CheckVersion, which compares those stored values with the current
 * ones once per instance and deletes every configured table folder when they do not match.
 * UseCache and Fetch then deserialize all files of a table, or one entry, and keep only objects of
 * the requested type.
 */
namespace GalsaNia.Quatatia.Modules.Cache {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Text;
    using UnityEngine;

    public class GenericCache {
        public delegate void UseCacheCallback<T>(T result, bool useCache);

        private const string CacheFoltername = "DataCache";
        /// <summary>
        /// Allowed absolute distance between the stored and current CacheVersionKey: stored 1000
        /// with current 1100 differs by 100 and is valid, while current 1120 differs by 120 and is
        /// not.
        /// </summary>
        private const int CacheTolerance = 120;

        private const string VersionPlayerprefsKey = "GENERIC_DBCache_";
        private const string GameVersionKey = "LastGameVersionCached";
        /// <summary>
        /// cacheChecked memoizes the first CheckVersion decision for this instance, and cacheValide
        /// holds its result; it only becomes true on the tolerance branch.
        /// </summary>
        private bool cacheChecked;
        private bool cacheValide;

        /// <summary>
        /// Created lazily by the first Insert, so it is null until something has been queued.
        /// </summary>
        private List<CacheEntry> entriesToWrite;

        private bool _cacheEnabled = true;

        private BinaryFormatter _myFormatter;

        public System.Action OnCacheWriteFinished;

        public System.Action<Exception, string> OnCacheWriteError;

        public System.Action<Exception> OnCacheReadError;

        public GenericCache(BinaryFormatter formatter) {
            this._myFormatter = formatter;
        }


        public bool CacheEnabled {
            get { return this._cacheEnabled; }
            set { this._cacheEnabled = value; }
        }

        /// <summary>
        ///     Value representing Key which caches this data version.
        /// </summary>
        public int CacheVersionKey { get; set; }


        public bool HasEntriesToWrite() {
            return this.entriesToWrite != null && this.entriesToWrite.Count > 0;
        }

        /// <summary>
        /// PlayerPrefs errors are swallowed, so a failed write only means the next run treats the
        /// cache as outdated.
        /// </summary>
        private void SetVersion() {
            try {
                PlayerPrefs.SetInt(VersionPlayerprefsKey, this.CacheVersionKey);
                PlayerPrefs.SetString(GameVersionKey, Bootstrap.GameVersion);
            }
            catch (Exception) {
                // ignored
            }
        }

        [Serializable]
        private class CacheEntry {
            public object Content { get; set; }

            public string Identifier { get; set; }

            public string Table { get; set; }
        }

        [Serializable]
        public class SerializedTextureObject {
            public SerializedTextureObject(Texture2D tex) {
                this.Serialize(tex);
            }

            private int Width { get; set; }
            private int Height { get; set; }
            private string Base64 { get; set; }

            private void Serialize(Texture2D tex) {
                this.Width = tex.width;
                this.Height = tex.height;
                // Only the PNG bytes and the size are stored, as Base64, which keeps the object
                // serializable by BinaryFormatter.
                this.Base64 = Convert.ToBase64String(tex.EncodeToPNG());
            }

            public Texture2D Deserialize() {
                var b = Convert.FromBase64String(this.Base64);
                // The width, height and ARGB32 format only size the initial allocation; LoadImage
                // then replaces the texture with the decoded PNG.
                var tex = new Texture2D(this.Width, this.Height, TextureFormat.ARGB32, false);
                tex.LoadImage(b);
                return tex;
            }
        }


        /// <summary>
        /// Writes one queued entry per frame, then records the version and waits one more frame
        /// before raising OnCacheWriteFinished. Insert must have run at least once, because it
        /// creates the list.
        /// </summary>
        public IEnumerator WriteCacheAsync() {
            while (this.entriesToWrite.Count > 0) {
                this.WriteCacheEntry(this.entriesToWrite.ElementAt(0));
                this.entriesToWrite.RemoveAt(0);
                yield return null;
            }
            this.SetVersion();
            yield return null;
            if (this.OnCacheWriteFinished != null)
                this.OnCacheWriteFinished();
        }

        /// <summary>
        /// Same sequence as WriteCacheAsync, but it writes everything in the calling frame.
        /// </summary>
        public void WriteCacheNow() {
            while (this.entriesToWrite.Count > 0) {
                this.WriteCacheEntry(this.entriesToWrite.ElementAt(0));
                this.entriesToWrite.RemoveAt(0);
            }
            this.SetVersion();
            if (this.OnCacheWriteFinished != null)
                this.OnCacheWriteFinished();
        }

        /// <summary>
        ///     Writes cacheentry.
        /// </summary>
        /// <param name="entry">Entry.</param>
        private void WriteCacheEntry(CacheEntry entry) {
            try {
                // Set before every serialization so that Mono's BinaryFormatter uses its
                // reflection-based serializer.
                Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
                var hash = this.EncryptIdentifier(entry.Identifier);
                var path =Path.Combine(this.GetPath(entry.Table), hash);
                // FileMode.Create truncates an existing file, so a second Insert with the same
                // table and identifier replaces the earlier content on disk.
                using (Stream stream = File.Open(path, FileMode.Create)) {
                    var bf = this._myFormatter;
                    bf.Serialize(stream, entry.Content);
                }
            }
            catch (Exception e) {
                // Errors are reported per entry, and the write loops go on with the next entry.
                if (this.OnCacheWriteError != null)
                    this.OnCacheWriteError(e, entry.Table + "/" + entry.Identifier);
            }
        }

        /// <summary>
        /// The callback runs once per cached object with useCache set to true. When the version
        /// check fails, the read throws, or no matching object exists, it never runs and false is
        /// returned.
        /// </summary>
        public bool UseCache<T>(UseCacheCallback<T> callback, string table) where T : class {
            if (this.CheckVersion()) {
                bool success;
                var data = this.Fetch<T>(table, out success);
                if (success) {
                    foreach (var d in data) {
                        callback(d, true);
                    }
                }
                return success;
            }
            return false;
        }

        /// <summary>
        /// Deletes the folder of every table listed in DBCacheConfig.Tables. Tables not listed
        /// there stay on disk, and any IO error is ignored.
        /// </summary>
        private void ClearOutdatedCache() {
            try {
                var tables = DBCacheConfig.Tables;
                foreach (var t in tables) {
                    var path = this.GetPath(t);
                    if (Directory.Exists(path)) {
                        Directory.Delete(path, true);
                    }
                }
            }
            catch (Exception) {
                // ignored
            }
        }

        private string EncryptIdentifier(string identifier) {
            // The file name is the MD5 of the identifier's bytes in Encoding.Default, written as
            // 32 uppercase hex characters once the dashes from BitConverter.ToString are removed.
            // An empty identifier always maps to the same name.
            return BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(identifier))).Replace("-", string.Empty);
        }

        private string GetPath(string table) {
            var path = Path.Combine(Path.Combine(Application.persistentDataPath, CacheFoltername), table.ToString());
            // Creating the folder here lets Fetch on a table that was never written return an
            // empty list instead of throwing.
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public bool CheckVersion() {
            // The first call decides, and later calls return that result even if the cache has
            // been written or cleared since.
            if (this.cacheChecked) {
                return this.cacheValide;
            }
            if (!PlayerPrefs.HasKey(VersionPlayerprefsKey)) {
                this.ClearOutdatedCache();
                this.cacheChecked = true;
                return false;
            }
            // A different game version invalidates the cache whatever CacheVersionKey is.
            if (!PlayerPrefs.HasKey(GameVersionKey) || PlayerPrefs.GetString(GameVersionKey) != Bootstrap.GameVersion) {
                this.ClearOutdatedCache();
                this.cacheChecked = true;
                return false;
            }
            if (Math.Abs(PlayerPrefs.GetInt(VersionPlayerprefsKey) - this.CacheVersionKey) < CacheTolerance) {
                this.cacheValide = true;
                this.cacheChecked = true;
                return true;
            }
            this.ClearOutdatedCache();
            this.cacheChecked = true;
            return false;
        }
        
        public List<T> Fetch<T>(string table, out bool success, string identifier = "") where T : class {
            try {
                var result = new List<T>();
                Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
                
                // Without an identifier every file in the table folder is read; with one, only the
                // file named by its hash is read.
                var fileSearch = "*.*";
                if (!String.IsNullOrEmpty(identifier)) {
                    fileSearch = this.EncryptIdentifier(identifier);
                }

                var files = Directory.GetFiles(this.GetPath(table), fileSearch);

                foreach (var file in files) {
                    using (Stream stream = File.Open(file, FileMode.Open))
                    {
                        var bf = this._myFormatter;
                        stream.Seek(0, SeekOrigin.Begin);
                        var readData = bf.Deserialize(stream);
                        stream.Close();

                        // Objects of another type are skipped silently, so a table that holds only
                        // other types yields success false.
                        if (readData is T)
                        {
                            result.Add(readData as T);
                        }
                    }
                }

                success = result.Any();
                return result;
            }
            catch (Exception e) {
                if (this.OnCacheReadError != null) {
                    this.OnCacheReadError(e);
                }
                // On any read or deserialization error the result is null, not an empty list.
                success = false;
                return null;
            }
        }

        /// <summary>
        /// Only queues the entry in memory; nothing reaches disk until WriteCacheNow or
        /// WriteCacheAsync runs.
        /// </summary>
        public void Insert<T>(string table, T input, string identifier = "") where T : class {
            if (this.entriesToWrite == null)
            {
                this.entriesToWrite = new List<CacheEntry>();
            }
            var entry = new CacheEntry {
                                              Content = input,
                                              Identifier = identifier,
                                              Table = table
                                      };
            this.entriesToWrite.Add(entry);
        }

        /// <summary>
        /// This will clear all cached data for the given table.
        /// </summary>
        /// <param name="table"></param>
        public void ClearCacheTable(string table) {
            var path = this.GetPath(table);
            if (Directory.Exists(path)) {
                Directory.Delete(path, true);
            }

        }

        /// <summary>
        /// This will clear the entire caching directory and reset our cacheversion checking pref.
        /// </summary>
        public void ClearCache() {
            // The stored version becomes 0, so a later check on a new instance passes only when
            // CacheVersionKey is between -119 and 119. This instance keeps its memoized check
            // result.
            PlayerPrefs.SetInt(VersionPlayerprefsKey, 0);
            this.ClearOutdatedCache();
        }
    }
}
