/*
 * Merges the SkinnedMeshRenderers under this GameObject, except those tagged "ignoreMeshCombine",
 * into one SkinnedMeshRenderer added to the GameObject itself. Combine makes three passes over the
 * same renderer array. The first sums the sizes, and the second appends bones, bone weights and
 * bind poses. The third appends indices, vertices, normals, tangents and UVs and disposes of the
 * old renderers as the public flags direct. Bones are not deduplicated, and vertices are copied in
 * each mesh's own local space without any transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MeshCombiner : MonoBehaviour
{
	public bool DestroyOldSkinnedMeshRendererGameObject = true;
	public bool DestroyOldSkinnedMeshRenderer = true;
	public bool DisableOldSkinnedMeshRenderer = true;
	/// <summary>
	/// Static scratch lists shared by every MeshCombiner; the Mesh Get* calls refill them for each
	/// mesh, so Combine reuses them instead of allocating new ones.
	/// </summary>
	static List<BoneWeight> boneWeightInfo = new List<BoneWeight>();
	static List<Vector4> tangentsInfo = new List<Vector4>();
	static List<Vector3> verticesInfo = new List<Vector3>();
	static List<Vector3> normalsInfo = new List<Vector3>();
	static List<Matrix4x4> bindPosesInfo = new List<Matrix4x4>();

	public virtual void Combine(Material mat = null)
	{
		var appropriateSkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>()
			.Where(e => e.tag != "ignoreMeshCombine")
			.ToArray();
		if (mat == null)
		{
			// Without an explicit material, the first remaining renderer's material is used, so at
			// least one renderer must pass the tag filter.
			mat = appropriateSkinnedMeshRenderers[0].sharedMaterial;
		}
        
		//Getting all the required info from the meshes
		int vertexCount = 0;
		int normalCount = 0;
		int tangentCount = 0;
		int indexCount = 0;
		int uvCount = 0;
		int boneCount = 0;
		int bindPoseCount = 0;
		int boneWeightCount = 0;
		foreach (SkinnedMeshRenderer smr in appropriateSkinnedMeshRenderers)
		{
			smr.sharedMesh.GetVertices(verticesInfo);
			vertexCount += verticesInfo.Count;
            
			smr.sharedMesh.GetNormals(normalsInfo);
			normalCount += normalsInfo.Count;

			smr.sharedMesh.GetTangents(tangentsInfo);
			tangentCount += tangentsInfo.Count;

			// triangles holds the indices of all submeshes together, so the result has a single
			// submesh.
			indexCount += smr.sharedMesh.triangles.Length;
			uvCount += smr.sharedMesh.uv.Length;
			boneCount += smr.bones.Length;
            
			smr.sharedMesh.GetBindposes(bindPosesInfo);
			bindPoseCount += bindPosesInfo.Count;

			smr.sharedMesh.GetBoneWeights(boneWeightInfo);
			boneWeightCount += boneWeightInfo.Count;
		}
        
		//Allocating arrays with right size
		var boneMatrices = new Transform[boneCount];
		var boneWeights = new BoneWeight[boneWeightCount];
		var bindPoses = new Matrix4x4[bindPoseCount];
		var verticesArray = new Vector3[vertexCount];
		var normalsArray = new Vector3[normalCount];
		var tangentsArray = new Vector4[tangentCount];
		var indexArray = new int[indexCount];
		var uvArray = new Vector2[uvCount];
        
		//Setting bone matrices and stuff
		int boneOffset = 0;
		bindPoseCount = 0;
		boneCount = 0;
		boneWeightCount = 0;
		foreach (SkinnedMeshRenderer smr in appropriateSkinnedMeshRenderers)
		{
			for (int i = 0; i < smr.bones.Length; i++)
			{
				boneMatrices[boneCount] = smr.bones[i];
				boneCount++;
			}
			smr.sharedMesh.GetBoneWeights(boneWeightInfo);
			for (int i = 0; i < boneWeightInfo.Count; i++)
			{
				boneWeights[boneWeightCount] = boneWeightInfo[i];
				// Indices are shifted by the bones appended before this renderer. Example: if the
				// first renderer has 20 bones, a weight of the second renderer on its bone 3 now
				// points to combined bone 23.
				boneWeights[boneWeightCount].boneIndex0 += boneOffset;
				boneWeights[boneWeightCount].boneIndex1 += boneOffset;
				boneWeights[boneWeightCount].boneIndex2 += boneOffset;
				boneWeights[boneWeightCount].boneIndex3 += boneOffset;
				boneWeightCount++;
			}
            
			smr.sharedMesh.GetBindposes(bindPosesInfo);
			for (int i = 0; i < bindPosesInfo.Count; i++)
			{
				bindPoses[bindPoseCount] = bindPosesInfo[i];
				bindPoseCount++;
			}

			boneOffset += smr.bones.Length;
		}

		//Indices, vertices uv coords, normals, tangents
		int vertexOffset = 0;
		indexCount = 0;
		vertexCount = 0;
		normalCount = 0;
		tangentCount = 0;
		uvCount = 0;

		foreach (SkinnedMeshRenderer smr in appropriateSkinnedMeshRenderers)
		{
			foreach (int index in smr.sharedMesh.triangles)
			{
				// Indices are shifted by the vertices already copied. Example: if the first mesh
				// had 500 vertices, index 7 of the second mesh becomes 507.
				indexArray[indexCount++] = index + vertexOffset;
			}
            
			smr.sharedMesh.GetVertices(verticesInfo);
			for (int i = 0; i < verticesInfo.Count; i++)
			{
				verticesArray[vertexCount++] = verticesInfo[i];
			}
			vertexOffset += verticesInfo.Count;
            
			smr.sharedMesh.GetNormals(normalsInfo);
			for (int i = 0; i < normalsInfo.Count; i++)
			{
				normalsArray[normalCount++] = normalsInfo[i];
			}

			smr.sharedMesh.GetTangents(tangentsInfo);
			for (int i = 0; i < tangentsInfo.Count; i++)
			{
				tangentsArray[tangentCount++] = tangentsInfo[i];
			}
            
			foreach (Vector2 uv in smr.sharedMesh.uv)
			{
				uvArray[uvCount++] = uv;
			}

			// The flags are checked in this order and only the first one that is set applies;
			// Destroy takes effect at the end of the frame.
			if (DestroyOldSkinnedMeshRendererGameObject)
			{
				Destroy(smr.gameObject);
			}
			else if (DestroyOldSkinnedMeshRenderer)
			{				
				Destroy(smr);
			}
			else if (DisableOldSkinnedMeshRenderer)
			{
				smr.enabled = false;
			}

       }
        
		//Create mesh
		var mesh = new Mesh();
		mesh.name = gameObject.name;
		// Vertices are assigned before triangles, since Unity rejects triangle indices beyond the
		// current vertex count.
		mesh.vertices = verticesArray;
		mesh.normals = normalsArray;
		mesh.tangents = tangentsArray;
		mesh.boneWeights = boneWeights;
		mesh.uv = uvArray;
		mesh.triangles = indexArray;
		mesh.bindposes = bindPoses;


		//smr
		var skinned = gameObject.AddComponent<SkinnedMeshRenderer>();
		skinned.sharedMesh = mesh;
		skinned.bones = boneMatrices;
		skinned.updateWhenOffscreen = true;
		skinned.receiveShadows = false;
		skinned.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		GetComponent<Renderer>().material = mat;

		//This should hopefully fix the animation component to use culling based on the mesh
		var animation = GetComponent<Animator>();
		if (animation)
		{
			animation.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			animation.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
		}
	}
}
