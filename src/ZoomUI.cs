/*
 * Zooms a UI RectTransform with the mouse wheel between scales 1.1 and 20, changing scale by half
 * its current value per scroll unit, and shifts its position toward a pivot derived from its
 * offset.
 */
using UnityEngine;

public class ZoomUI : MonoBehaviour {

	public RectTransform mytrans;
	public float Scale;
	Vector3 spos;
	public RectTransform parent;
	public RectTransform Canv;
	public Vector2 Piv;
	void Start () {
		Scale = mytrans.localScale.x;
		spos = mytrans.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		float pScale = Scale;
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		// A step that would reach 20 or more is skipped entirely rather than clamped.
		if(Scale + (scroll*Scale*0.5f) < 20f){
			Scale += scroll*Scale*0.5f;
			Scale = Mathf.Max(1.1f,Scale);
			Scale = Mathf.Min(20f,Scale);
			mytrans.localScale = new Vector3(Scale, Scale, Scale);
			float Offset = -0.2f;
			float x;
			x = -Mathf.Min(Offset,mytrans.localPosition.x/(mytrans.localScale.x-1f))/parent.sizeDelta.x;
			float y;
			y = -Mathf.Min(Offset,((mytrans.localPosition.y + (parent.sizeDelta.y/2f)) / (mytrans.localScale.y-1f)))/parent.sizeDelta.y;
			y = Mathf.Max(0f,y);
			float cw;
			cw = mytrans.sizeDelta.x;
			float cs;
			cs = mytrans.localScale.x * ((Canv.localScale.x+Offset)/2f);
			Piv = new Vector2(x,y);
			// At the minimum scale of 1.1, the position is left unchanged.
			if(Scale > 1.1f){
				mytrans.position -= new Vector3(Piv.x*scroll*cw * cs,Piv.y*scroll*cw * cs,0f);
			}
		}
	}
}
