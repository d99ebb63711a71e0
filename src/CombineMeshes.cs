/*
 * Merges the meshes under the listed objects into one mesh on this object, with one submesh per
 * distinct material. Combine gathers every submesh under each entry with its world transform and
 * groups them by shared material. It merges each group into a temporary mesh, then stacks those as
 * submeshes of a new mesh on this object's MeshFilter, with the materials array in the same order.
 */
using UnityEngine;
using System.Collections;

public class CombineMeshes : MonoBehaviour {
	public GameObject[] Objects;
	// Use this for initialization
	void Start () {
		
	}
	[ContextMenu("Combine")]
	public void Combine(){
		// materials[k] and combines[k] stay parallel: combines[k] lists every submesh drawn with
		// materials[k], and index k becomes submesh k of the result.
		var materials = new ArrayList();
		var combines = new ArrayList();
		//for each parent
		foreach(var p in Objects){
			
			if(!p)continue;
			var filters = p.GetComponentsInChildren<MeshFilter>();
			foreach(var filter in filters){
				
				MeshRenderer renderer = filter.GetComponent<MeshRenderer>();
				if(!renderer){
					Debug.LogError("MeshFilter does not have a coresponding MeshRenderer.");
					continue;
				}
				// Material i must pair with submesh i, so a renderer with 3 materials on a
				// 2-submesh mesh is skipped whole.
				if(renderer.sharedMaterials.Length!=filter.sharedMesh.subMeshCount){
					Debug.LogError("Mismatch between material count and submesh count. Is this the correct MeshRenderer?");
					continue;
				}
				for(var i=0;i<filter.sharedMesh.subMeshCount;i++){
					var rend = renderer;
					var mat = rend.sharedMaterials[i];
					var match = -1;
					// ArrayList items are objects, so == compares references and two separate but
					// identical materials still get separate submeshes.
					for(var c=0;c<materials.Count;c++){
						if(materials[c]==mat){
							match = c;
							break;
						}
					}
					if(match==-1){
						match = materials.Count;
						materials.Add(rend.sharedMaterials[i]);
						combines.Add(new ArrayList());
					}
					var combine = new CombineInstance();
					// Vertices are baked into world space by this matrix.
					combine.transform = rend.transform.localToWorldMatrix;
					combine.subMeshIndex = i;
					combine.mesh = filter.sharedMesh;
					(combines[match] as ArrayList).Add(combine);
				}
			}
		}
		MeshFilter filter2 = this.gameObject.GetComponent<MeshFilter>();
		if(!filter2){
			filter2 = this.gameObject.AddComponent<MeshFilter>();
		}
		Mesh[] meshes = new Mesh[materials.Count];
		CombineInstance[] finalCombine = new CombineInstance[materials.Count];
		for(var m=0;m<materials.Count;m++){
			var cms = (combines[m] as ArrayList).ToArray(typeof(CombineInstance)) as CombineInstance[];
			meshes[m] = new Mesh();
			// Each group collapses into a single submesh with its transforms applied.
			meshes[m].CombineMeshes(cms,true,true);
			finalCombine[m] = new CombineInstance();
			finalCombine[m].mesh = meshes[m];
			finalCombine[m].subMeshIndex = 0;
		}
			filter2.sharedMesh = new Mesh();
			// mergeSubMeshes false keeps one submesh per material; transforms were already applied
			// above.
			filter2.sharedMesh.CombineMeshes(finalCombine,false,false);
		
		// The per-material meshes were only inputs to the final combine.
		foreach(var mm in meshes){
			mm.Clear();
			DestroyImmediate(mm);
		}
		MeshRenderer rend2 = this.gameObject.GetComponent<MeshRenderer>();
		if(!rend2){
			rend2 = this.gameObject.AddComponent<MeshRenderer>();
		}
		var mats = materials.ToArray(typeof(Material)) as Material[];
		rend2.materials = mats;
	}
	
}
