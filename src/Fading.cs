using UnityEngine;

/// <summary>
/// Full-screen black overlay for the intro. It fades in from black when the scene starts
/// (FadeIn stays true until that is done) and fades back to black once FadeOut is set, each
/// over fadespeed seconds.
/// </summary>
public class Fading : MonoBehaviour {
	public float fadespeed = 1.5f;
	public bool FadeIn = true;
	public bool FadeOut = false;
	float alpha = 1;
	Texture2D black;

	void Awake () {
		black = new Texture2D(1,1);
		black.SetPixel(0,0,Color.black);
		black.Apply();
		black.name = "Fade";
	}
	void Update () {
		if(FadeOut)
			alpha = Mathf.Min(1,alpha+Time.deltaTime/fadespeed);
		else if(FadeIn){
			alpha = Mathf.Max(0,alpha-Time.deltaTime/fadespeed);
			FadeIn = alpha>0;
		}
	}
	void OnGUI () {
		if(alpha>0){
			Color before = GUI.color;
			GUI.color = new Color(0,0,0,alpha);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),black);
			GUI.color = before;
		}
	}
}
