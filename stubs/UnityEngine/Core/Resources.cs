// Part of the Unity engine stand-in: Resources, loading text assets from the `Resources` folder next to
// the program (a file named like the asset, with any extension); art is not there: null. Prefabs are engine
// assets the host makes (as it makes the scene) and hands in with Resources.Provide, or makes when a path is
// first asked for (Resources.Maker: the placeholders it makes by rule).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, TextAsset> Loaded = new Dictionary<string, TextAsset>();
        private static readonly Dictionary<string, Object> Provided = new Dictionary<string, Object>();

        /// <summary>The folder assets are read from (settable by the host; default next to the program).</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>For the host: makes the asset of a path it has not provided (a prefab it makes by rule), or gives
        /// null; what it makes is kept under that path.</summary>
        public static Func<string, Object> Maker { get; set; }

        /// <summary>For the host: an asset it made (a prefab), found under its path ("folder/name").</summary>
        public static void Provide(string path, Object asset)
        {
            Provided[path] = asset;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path != null && Provided.TryGetValue(path, out Object provided) && systemTypeInstance.IsInstanceOfType(provided))
            {
                return provided;
            }
            string file = systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) ? FindFile(path) : null;
            if (file != null)
            {
                return TextAssetOf(file, Path.GetFileName(path));
            }
            Object made = path != null && Maker != null && !Provided.ContainsKey(path) ? Maker(path) : null;
            if (made != null)
            {
                Provided[path] = made;
                return systemTypeInstance.IsInstanceOfType(made) ? made : null;
            }
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = Provided.Where(p => p.Key.StartsWith((path ?? string.Empty) + "/", StringComparison.Ordinal) && systemTypeInstance.IsInstanceOfType(p.Value))
                .OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Value).ToList();
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return found.ToArray();
            }
            string folder = Path.Combine(Root, path ?? string.Empty);
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (!file.EndsWith(".meta", StringComparison.Ordinal))
                    {
                        found.Add(TextAssetOf(file, Path.GetFileNameWithoutExtension(file)));
                    }
                }
            }
            else if (FindFile(path) is string single)
            {
                found.Add(TextAssetOf(single, Path.GetFileName(path)));
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.FindObjectsOfType<T>();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Object.FindObjectsOfType(type);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            TextAsset text = assetToUnload as TextAsset;
            if (text != null)
            {
                foreach (var entry in Loaded.Where(e => e.Value == (object)text).ToArray())
                {
                    Loaded.Remove(entry.Key);
                }
            }
        }

        /// <summary>The file of an asset path (folders/name, no extension): the name with any extension;
        /// names are matched without regard to case when there is no exact match.</summary>
        private static string FindFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string folder = Root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                folder = Match(Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0], parts[i], false);
                if (folder == null)
                {
                    return null;
                }
            }
            if (!Directory.Exists(folder) || parts.Length == 0)
            {
                return null;
            }
            string[] files = Directory.GetFiles(folder).Where(f => !f.EndsWith(".meta", StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            return Match(files, parts[parts.Length - 1], true);
        }

        private static string Match(string[] entries, string name, bool withoutExtension)
        {
            foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (string entry in entries)
                {
                    string entryName = Path.GetFileName(entry);
                    if (string.Equals(entryName, name, comparison) || (withoutExtension && string.Equals(Path.GetFileNameWithoutExtension(entry), name, comparison)))
                    {
                        return entry;
                    }
                }
            }
            return null;
        }

        private static TextAsset TextAssetOf(string file, string name)
        {
            if (!Loaded.TryGetValue(file, out TextAsset asset) || !asset)
            {
                asset = new TextAsset(File.ReadAllBytes(file));
                asset.name = name;
                Loaded[file] = asset;
            }
            return asset;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get
            {
                string s = System.Text.Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes
        {
            get { return (byte[])_bytes.Clone(); }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
