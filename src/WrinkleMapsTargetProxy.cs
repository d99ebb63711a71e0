using UnityEngine;

/// <summary>
/// Helper script which is added to the wrinkle map render target (the face probably).
/// Call back functions are called on the attached WrinkleMapsDriver script.
/// </summary>
[ExecuteInEditMode]
public class WrinkleMapsTargetProxy : MonoBehaviour {

	/// <summary>
	/// Owner of this helper script.
	/// </summary>
	[HideInInspector]
	public WrinkleMapsDriver owner;
	
	// A function called by Unity when this game object is about to get rendered
	void OnWillRenderObject(){
		// owner is hidden in the inspector, so code must assign it before this object renders,
		// even in edit mode.
		owner.ProxyWillRenderObject();
	}
	
	// A function called by Unity after this game object has been rendered
	void OnRenderObject(){
		owner.ProxyRenderObject();
	}
}
