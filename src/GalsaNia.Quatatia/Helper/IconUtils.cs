using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// The game's icons by name, loaded from the resources once (Sprites/Icons/UI, tips from Sprites/Tips);
    /// null when there is no such icon.
    /// </summary>
    public static class IconUtils
    {
        private const string ICON_PATH = "Sprites/Icons/UI/";
        private const string TIP_ICON_PATH = "Sprites/Tips/";

        private static readonly Dictionary<string, Sprite> _icons = new Dictionary<string, Sprite>();

        public static Sprite GetIcon(string name)
        {
            return Load(ICON_PATH, name);
        }

        public static Sprite GetTipIcon(string name)
        {
            return Load(TIP_ICON_PATH, name);
        }

        private static Sprite Load(string folder, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            string path = folder + name;
            Sprite sprite;
            if (!_icons.TryGetValue(path, out sprite))
            {
                sprite = Resources.Load<Sprite>(path);
                _icons[path] = sprite;
            }

            return sprite;
        }
    }
}
