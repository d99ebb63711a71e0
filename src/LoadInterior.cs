/*
 * Shows the Interior objects while the main camera is near this object and hides them once it
 * moves away.
 */
using UnityEngine;

public class LoadInterior : MonoBehaviour {
	public GameObject[] Interior;
	public float LoadRange = 30f;
	Transform Cam;
	bool IsLoaded = false;
	// Use this for initialization
	void Start () {
		Cam = Camera.main.transform;
	}
	
	// Update is called once per frame
	void Update () {
		float dis = Vector3.Distance(Cam.position,transform.position);
		if(!IsLoaded && dis < LoadRange){
			Load();
			IsLoaded = true;
		}
		// The extra 8 units stop flipping at the boundary: with LoadRange 30, objects load under
		// 30 and unload over 38.
		if(IsLoaded && dis > LoadRange + 8f){
			UnLoad();
			IsLoaded = false;
		}
	}
	void Load(){
		for(int i = 0; i < Interior.Length; i++){
			Interior[i].SetActive(true);
		}
	}
	void UnLoad(){
		for(int i = 0; i < Interior.Length; i++){
			Interior[i].SetActive(false);
		}
	}
}
