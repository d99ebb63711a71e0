/*
 * Keys 5, 6 and 7 each flip the active state of object1, object2 and object3 in turn.
 */
using UnityEngine;

public class GroupOnOff : MonoBehaviour {
	public GameObject object1;
	public GameObject object2;
	public GameObject object3;
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Alpha5)) {
			// activeSelf reads the object's own flag, so toggling works even while a parent is
			// inactive.
			if (!object1.activeSelf) {
				object1.SetActive(true);
			}
			else {
				object1.SetActive(false);
			}
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha6)) {
			if (!object2.activeSelf) {
				object2.SetActive(true);
			}
			else {
				object2.SetActive(false);
			}
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha7)) {
			if (!object3.activeSelf) {
				object3.SetActive(true);
			}
			else {
				object3.SetActive(false);
			}
		}
	}
}
