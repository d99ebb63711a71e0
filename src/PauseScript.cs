/*
 * Escape toggles a pause keyed off cursor visibility. A hidden cursor is shown, LongbowShoot is
 * disabled and the panel image goes 75% opaque; otherwise the reverse happens and the image turns
 * transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseScript : MonoBehaviour {

	public LongbowShoot longbowScript;
	public Transform panel;

	void Start () {
	
	}
	
	void Update () {

		// Pause panel
		if (Input.GetKeyDown(KeyCode.Escape)) {

			if (!Cursor.visible) {

				// Show settings panel
				longbowScript.enabled = false;
				Cursor.visible = true;

				Image tmpImg = panel.GetComponent<Image>();
				Color tmpColor = tmpImg.color;
				tmpColor.a = 0.75f;
				tmpImg.color = tmpColor;
				
			} else {

				// Hide settings panel
				longbowScript.enabled = true;
				Cursor.visible = false;
			
				Image tmpImg = panel.GetComponent<Image>();
				Color tmpColor = tmpImg.color;
				tmpColor.a = 0f;
				tmpImg.color = tmpColor;

			}

		}

	}
}
