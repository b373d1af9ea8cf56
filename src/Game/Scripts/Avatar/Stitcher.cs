/*
 * Attaches clothing meshes to an avatar skeleton by bone name. Stitch catalogs every transform
 * under the avatar by name and adds an empty child named after the clothing. Under that child it
 * creates one new SkinnedMeshRenderer per source renderer, sharing the source's mesh and
 * materials, with each bone swapped for the avatar's transform of the same name. The source object
 * is not reparented, so it can be discarded afterwards.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
	using System.Collections.Generic;
	using UnityEngine;

	public class Stitcher
	{
		public Stitcher()
		{
		}

		public GameObject Stitch(GameObject sourceClothing, GameObject targetAvatar)
		{
			var transformCatalog = new TransformCatalog(targetAvatar.transform);
			var sourceRenderers = sourceClothing.GetComponentsInChildren<SkinnedMeshRenderer>();

			//Fügt den Wrapper-Tag (Parent) ein:
			var child = AddChild(sourceClothing, targetAvatar.transform);

			foreach (var sourceRenderer in sourceRenderers)
			{
				//Fügt den Sub-Tag (Child) ein:
				var child2 = AddSkinnedMeshRenderer(sourceRenderer, child);

				// The order must stay the same as the source's, because the mesh's bone weights
				// index into this array.
				child2.bones = TranslateTransforms (sourceRenderer.bones, transformCatalog);
			}

			return child;
		}

		private GameObject AddChild(GameObject source, Transform parent)
		{
			var child = new GameObject(source.name);
			child.transform.parent = parent;

			return child;
		}

		private SkinnedMeshRenderer AddSkinnedMeshRenderer(SkinnedMeshRenderer source, GameObject parent)
		{
			var newChild = new GameObject(source.name);
			newChild.transform.parent = parent.transform;
			var renderer = newChild.AddComponent<SkinnedMeshRenderer>();
			renderer.sharedMesh = source.sharedMesh;
			renderer.materials = source.materials;

			return renderer;
		}

		private Transform[] TranslateTransforms(Transform[] sources, TransformCatalog transformCatalog)
		{
			var targets = new Transform[sources.Length];

			for (var i = 0; i < sources.Length; i++)
			{
				// A bone name missing from the avatar leaves null in that slot.
				targets[i] = DictionaryExtensions.Find<string, Transform>(transformCatalog, sources [i].name);
			}

			return targets;
		}

		private class TransformCatalog : Dictionary<string, Transform>
		{
			public TransformCatalog(Transform transform)
			{
				Catalog(transform);
			}

			private void Catalog(Transform transform)
			{
				// When names repeat, the transform visited last in this depth-first walk is kept.
				if (this.ContainsKey(transform.name))
				{
					this.Remove (transform.name);
					this.Add(transform.name, transform);
				}
				else
				{
					this.Add(transform.name, transform);
				}

				foreach (Transform child in transform)
				{
					this.Catalog(child);
				}
			}
		}

		private class DictionaryExtensions
		{
			public static TValue Find<TKey, TValue>(Dictionary<TKey, TValue> source, TKey key)
			{
				TValue result;
				source.TryGetValue(key, out result);
				return result;
			}
		}
	}
}
