using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Merges child skinned meshes into one skinned renderer with a packed texture atlas, then destroys
/// the sources.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour {
	void Start() {
		SkinnedMeshRenderer[] meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
		List<Transform> bones = new List<Transform>();
		List<BoneWeight> boneWeights = new List<BoneWeight>();
		List<CombineInstance> ci = new List<CombineInstance>();
		List<Texture2D> textures = new List<Texture2D>();
		int numSubmeshes = 0;
		
		foreach(SkinnedMeshRenderer smr in meshes) {
			// Offsets are sized by submesh count but filled once per renderer.
			numSubmeshes += smr.sharedMesh.subMeshCount;
		}
		int[] submeshVertexOffsets = new int[numSubmeshes];
		
		int boneOffset = 0;
		for(int i = 0; i < meshes.Length; i++) {
			// mesh
			SkinnedMeshRenderer smr = meshes[i];
			
			// bone weight
			BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;
			foreach(BoneWeight bw in meshBoneweight) {
				BoneWeight bWeight = bw;
				// Bone indices are shifted by the bones already added, so each weight points into
				// the merged bone list.
				bWeight.boneIndex0 += boneOffset;
				bWeight.boneIndex1 += boneOffset;
				bWeight.boneIndex2 += boneOffset;
				bWeight.boneIndex3 += boneOffset;
				boneWeights.Add(bWeight);
			}
			boneOffset += smr.bones.Length;
			
			// bones
			Transform[] meshBones = smr.bones;
			foreach(Transform bone in meshBones) {
				bones.Add(bone);
			}
			
			// textures
			// A renderer without a texture takes a white one, so there is one atlas rect per mesh.
			if(smr.material.mainTexture != null) {
				textures.Add(smr.GetComponent<Renderer>().material.mainTexture as Texture2D);
			} else {
				textures.Add(Texture2D.whiteTexture);
			}
			// combine
			CombineInstance inst = new CombineInstance();
			inst.mesh = smr.sharedMesh;
			// Stores each mesh's vertex count, which the UV loop uses to find where each mesh's
			// vertices begin.
			submeshVertexOffsets[i] = inst.mesh.vertexCount;
			inst.transform = transform.worldToLocalMatrix * smr.transform.localToWorldMatrix;
			ci.Add(inst);
			
			// destroy
			Destroy(smr.gameObject);
		}
		
		List<Matrix4x4> bindPoses = new List<Matrix4x4>();
		for(int i = 0; i < bones.Count; i++) {
			// Bind poses are taken from the current bone pose, so the combined mesh binds to the
			// pose at start; the mesh is in this object's space.
			bindPoses.Add(bones[i].worldToLocalMatrix * transform.localToWorldMatrix);
		}
		
		
		SkinnedMeshRenderer r = gameObject.AddComponent<SkinnedMeshRenderer>();
		r.sharedMesh = new Mesh();
		r.sharedMesh.CombineMeshes(ci.ToArray(), true, true);
		
		Texture2D skinnedMeshAtlas = new Texture2D(128, 128);	
		// Atlas rects come back in textures order, which is mesh order, as the UV loop reads them.
		Rect[] uvs = skinnedMeshAtlas.PackTextures(textures.ToArray(), 0); // <--- This generates the atlas
		
		Vector2[] meshUVs = r.sharedMesh.uv;
		Vector2[] atlasUVs = new Vector2[meshUVs.Length];
		
		for(int vertexOffset = 0, submeshIndex = 0, i = 0; i < atlasUVs.Length; i++) { // <---- Loop to combine uvs
			// Advances to the next mesh once i passes the vertices of all meshes so far; e.g.
			// counts 100 and 50 switch at vertex 100.
			if(i >= submeshVertexOffsets[submeshIndex] + vertexOffset) {
				vertexOffset += submeshVertexOffsets[submeshIndex];
				submeshIndex++;
			}
			
			// Original UVs in 0 to 1 are squeezed into that mesh's atlas rect.
			atlasUVs[i].x = Mathf.Lerp(uvs[submeshIndex].xMin, uvs[submeshIndex].xMax, meshUVs[i].x);
			atlasUVs[i].y = Mathf.Lerp(uvs[submeshIndex].yMin, uvs[submeshIndex].yMax, meshUVs[i].y);
		}
		
		Material mat = new Material(Shader.Find("Diffuse"));
		mat.mainTexture = skinnedMeshAtlas;
		
		r.sharedMesh.uv = atlasUVs; // <--- Assign UVs
		r.sharedMaterial = mat; // <--- Assign Material
		r.bones = bones.ToArray();
		r.sharedMesh.boneWeights = boneWeights.ToArray();
		r.sharedMesh.bindposes = bindPoses.ToArray();
		r.sharedMesh.RecalculateBounds();		
	}
}
