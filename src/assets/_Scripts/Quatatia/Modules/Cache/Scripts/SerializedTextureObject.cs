/*
 * Serializable holder for a Texture2D that keeps its size and PNG bytes as Base64 and rebuilds a
 * texture from them on demand, with an Expiration date that callers set and read.
 */
using System;
using UnityEngine;

/// <summary>
///     Make de- and serializable from Texture2d object.
/// </summary>
/// 
namespace Assets.Quatatia.Modules.Cache.Scripts {
    [Serializable]
    public class SerializedTextureObject {
        public SerializedTextureObject(Texture2D tex) {
            Serialize(tex);
        }

        private int Width { get; set; }
        private int Height { get; set; }
        private string Base64 { get; set; }
        /// <summary>
        /// Never set by this class; it stays default(DateTime) unless a caller assigns it.
        /// </summary>
        public DateTime Expiration { get; set; }
        private void Serialize(Texture2D tex) {
            Width = tex.width;
            Height = tex.height;
            Base64 = Convert.ToBase64String(tex.EncodeToPNG());
        }

        public Texture2D Deserialize() {
            var b = Convert.FromBase64String(Base64);
            var tex = new Texture2D(Width, Height, TextureFormat.ARGB32, false);
            // LoadImage resizes the texture to the decoded PNG, so the stored Width and Height
            // only size the initial allocation.
            tex.LoadImage(b);
            return tex;
        }
    }
}
