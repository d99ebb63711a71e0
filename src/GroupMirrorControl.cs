/*
 * Toggles mirroring across every SimpleMirrorAnimation under this object when mirrorKey is
 * pressed, on the plane chosen by mirrorYZ or mirrorXY; with neither flag set, the key has no
 * effect.
 */
using UnityEngine;

public class GroupMirrorControl : MonoBehaviour {
	public KeyCode mirrorKey;
	public bool mirrorYZ=false;
	public bool mirrorXY=false;
	
	public Component[] mirrorComponents;
	
	void Start () {
		mirrorComponents = GetComponentsInChildren<SimpleMirrorAnimation>();
	}
	
	// Update is called once per frame
	void Update () {		
		// YZ is checked first, so if both flags are set, XY is cleared.
		if (mirrorYZ)
			mirrorXY = false;
			
		if (mirrorXY)
			mirrorYZ = false;
		
		if (Input.GetKeyDown(mirrorKey)) {
			SimpleMirrorAnimation mirrorComponent;
			
			foreach (Component component in mirrorComponents) {
				mirrorComponent = (SimpleMirrorAnimation)component;
				
				// Each child flips on its own: mirrored ones turn off and the others turn on, so a
				// mixed group inverts.
				if (mirrorYZ) {
					if (!mirrorComponent.mirrorYZ) {
						mirrorComponent.mirrorXY = false;
						mirrorComponent.mirrorYZ = true;
					}
					else {
						mirrorComponent.mirrorXY = false;
						mirrorComponent.mirrorYZ = false;
					}
				}
				else {
					if (mirrorXY) {
						if (!mirrorComponent.mirrorXY) {
							mirrorComponent.mirrorYZ = false;
							mirrorComponent.mirrorXY = true;
						}
						else {
							mirrorComponent.mirrorYZ = false;
							mirrorComponent.mirrorXY = false;
						}	
					}
				}
			}
		}
	}
}
