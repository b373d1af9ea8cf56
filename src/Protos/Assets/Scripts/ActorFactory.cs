/*
 * Customizes and bakes modular character instances. Part selection relies on a fixed hierarchy:
 * children of the instance whose names end in "_geometry" hold slot transforms, and each slot
 * holds alternative parts. RandomizeVariants turns on one part per slot and returns the chosen
 * names. CustomizeVariantWithPartNames turns on the parts in a given list of names. MeshBake
 * merges every SkinnedMeshRenderer under the instance into one new renderer with a deduplicated
 * bone list, destroys the old part subtrees, and rebinds the Animator.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
	public class ActorFactory
	{
		/// <summary>
		/// Set by SetFactoryConfig and static, so one config is shared by every caller.
		/// </summary>
		private static IActorFactoryConfig _config;

		public static void SetFactoryConfig(IActorFactoryConfig config)
		{
			_config = config;
		}

		static Color PickRandom(IList<Color> source)
		{
			// Random.Range with int arguments excludes the upper bound, so the index lies in
			// 0..Count-1.
			return source.ElementAt(Random.Range(0, source.Count));
		}

		public static void MeshBake(GameObject instance, Material material)
		{
			var skinnedMeshRenderers = instance.GetComponentsInChildren<SkinnedMeshRenderer>();
			var combineInstances = new List<CombineInstance>();
			var combinedBones = new List<Transform>();
			var bindPoses = new List<Matrix4x4>();
			var boneWeights = new List<BoneWeight>();
			// Maps each bone Transform to its slot in combinedBones, so a bone shared by several
			// renderers is stored once and keeps the bind pose of the first renderer that listed
			// it.
			var boneMap = new Dictionary<Transform, int>();
			foreach (var smr in skinnedMeshRenderers)
			{
				var bones = smr.bones;
				var bindPosses = smr.sharedMesh.bindposes;
				for (var i = 0; i < bones.Length; i++)
				{
					var bone = bones[i];
					var bindPose = bindPosses[i];
					if (!boneMap.ContainsKey(bone))
					{
						var boneIndex = combinedBones.Count;
						boneMap[bone] = boneIndex;
						combinedBones.Add(bone);
						bindPoses.Add(bindPose);
					}
				}
				var weights = smr.sharedMesh.boneWeights;
				foreach (var weight in weights)
				{
					var newBoneWeight = weight;
					// Weights index into this renderer's own bones array, and boneMap translates
					// them to the merged list. Example: if this renderer's bone 2 was first added
					// by an earlier renderer at slot 7, boneIndex 2 becomes 7.
					newBoneWeight.boneIndex0 = boneMap[bones[weight.boneIndex0]];
					newBoneWeight.boneIndex1 = boneMap[bones[weight.boneIndex1]];
					newBoneWeight.boneIndex2 = boneMap[bones[weight.boneIndex2]];
					newBoneWeight.boneIndex3 = boneMap[bones[weight.boneIndex3]];
					boneWeights.Add(newBoneWeight);
				}
			}
			foreach (var smr in skinnedMeshRenderers)
			{
				var combineInstance = new CombineInstance();
				combineInstance.mesh = smr.sharedMesh;
				// With useMatrices true, CombineMeshes bakes each part's world transform into its
				// vertices.
				combineInstance.transform = smr.transform.localToWorldMatrix;
				combineInstances.Add(combineInstance);
			}
			var go = new GameObject("baked_geometry");
			go.transform.parent = instance.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;

			var newSmr = go.AddComponent<SkinnedMeshRenderer>();
			newSmr.bones = combinedBones.ToArray();
			newSmr.rootBone = FindRoot(combinedBones);
			newSmr.sharedMesh = new Mesh();
			newSmr.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
			// Weights are appended in renderer order, the same order CombineMeshes uses for
			// vertices, so each weight lines up with its merged vertex.
			newSmr.sharedMesh.boneWeights = boneWeights.ToArray();
			newSmr.sharedMesh.bindposes = bindPoses.ToArray();
			newSmr.sharedMaterial = material;
			newSmr.sharedMesh.RecalculateBounds();
			newSmr.receiveShadows = false;
			newSmr.useLightProbes = false;
			newSmr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

			Prune(instance.transform, skinnedMeshRenderers);

			var animator = instance.GetComponent<Animator>();
			// Rebind makes the Animator rebuild its bindings against the changed hierarchy.
			animator.Rebind();
		}

		private static void Prune(Transform breakingPoint, SkinnedMeshRenderer[] smrs)
		{
			var toDelete = new HashSet<GameObject>();
			foreach (var smr in smrs)
			{
				var temp = smr.gameObject.transform;
				Transform prev = null;
				// Climbs to the ancestor just below breakingPoint, so the whole direct child of
				// the instance that holds the renderer is destroyed. The HashSet destroys each
				// such child once, even when it holds several renderers.
				while (temp != null && temp != breakingPoint)
				{
					prev = temp;
					temp = prev.parent;
				}
				toDelete.Add(prev.gameObject);
			}
			foreach (var go in toDelete)
			{
				GameObject.Destroy(go);
			}
		}

		private static Transform FindRoot(List<Transform> combinedBones)
		{
			// Climbs from the first bone while the parent is still a combined bone and returns the
			// topmost bone of that chain. The list needs at least one bone, because First throws
			// on an empty list.
			var first = combinedBones.First();

			Transform upper = null;
			while (first != null && combinedBones.Contains(first))
			{
				upper = first;
				first = upper.parent;
			}

			return upper;
		}

		public static void CustomizeVariantWithPartNames(GameObject instance, IEnumerable<string> activePartNames)
		{
			foreach (Transform geoParent in instance.transform)
			{
				if (!geoParent.name.EndsWith("_geometry")) continue;
				foreach (Transform reslotTransform in geoParent)
				{
					var any = false;
					foreach (Transform child in reslotTransform)
					{
						if (activePartNames.Contains(child.gameObject.name))
						{
							child.gameObject.SetActive(true);
							any = true;
						}
						else
						{
							child.gameObject.SetActive(false);
						}
					}
					// When no child matched any name, the first child is turned on so the slot is
					// not left empty.
					if (!any)
					{
						foreach (Transform child in reslotTransform)
						{
							child.gameObject.SetActive(true);
							break;
						}
					}
				}
			}
		}

		public static List<string> RandomizeVariants(GameObject instance)
		{
			var partNames = new List<string>();

			foreach (Transform geoParent in instance.transform)
			{
				if (!geoParent.name.EndsWith("_geometry")) continue;
				foreach (Transform reslotTransform in geoParent)
				{
					var count = reslotTransform.childCount;
					// The upper bound is excluded, so any child index from 0 to count-1 can be
					// picked.
					var random = Random.Range(0, count);

					foreach (Transform child in reslotTransform)
						child.gameObject.SetActive(false);
					reslotTransform.GetChild(random).gameObject.SetActive(true);
					// The names are collected in slot order and are the same names
					// CustomizeVariantWithPartNames compares against.
					partNames.Add(reslotTransform.GetChild(random).gameObject.name);
				}
			}

			return partNames;
		}
	}
}
