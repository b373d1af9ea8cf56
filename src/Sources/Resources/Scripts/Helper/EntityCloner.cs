/*
 * Instantiates copies of cameras, game objects and mesh-rendered entities at a given position and
 * rotation; the entity overload delegates to the game object overload.
 */
using System;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public static class EntityCloner
    {
        public static Camera Clone(
            string name,
            Camera org,
            Vector3 pos,
            Quaternion rot)
        {
            var camClone = UnityEngine.Object.Instantiate(org, pos, rot);
            // Instantiate copies the targetTexture reference, so without a fresh texture the clone
            // would render into the original's texture; if Create fails, the clone keeps that
            // shared texture.
            if (org.targetTexture != null)
            {
                var renderTexture = new RenderTexture(
                    org.targetTexture.width,
                    org.targetTexture.height,
                    org.targetTexture.depth,
                    org.targetTexture.format);

                if (renderTexture.Create())
                {
                    renderTexture.name = name;
                    camClone.targetTexture = renderTexture;
                }
            }

            camClone.name = name;
            return camClone;
        }

        public static GameObject Clone(
            string name,
            GameObject org,
            Vector3 pos,
            Quaternion rot)
        {
            var goClone = UnityEngine.Object.Instantiate(org, pos, rot);

            return goClone;
        }

        public static GameObject Clone(
            string name,
            GameEntity entity,
            Vector3 pos,
            Quaternion rot)
        {
            // Returns null for a null entity or for a renderer other than MeshRenderModule; only
            // its PrefabInstance is copied.
            if (entity == null)
                return null;

            if (entity.Renderer is MeshRenderModule)
            {
                return Clone(name, ((MeshRenderModule)entity.Renderer).PrefabInstance, pos, rot);
            }

            return null;
        }
    }
}
