/*
 * Moves a UI marker over a map panel with the mouse and reports where it sits. The left button
 * places it at the cursor, and the right button turns it by vertical mouse movement. Every frame
 * it converts its position into map coordinates relative to its parent rect. When ScaleArmy is
 * set, it instead copies another transform's local position and rotation each frame. Update
 * records the mouse height that OnDrag compares against, so rotation depends on Update having run
 * in the previous frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragArmy : MonoBehaviour {

    public RectTransform MyTrans;
    public RectTransform Father;

    /// <summary>
    /// A local x of 0 maps to -1 and an x equal to the parent's width maps to 1. For example, x 300
    /// in a 600-wide parent gives 0, and y works the same way.
    /// </summary>
    public Vector2 MapCord;

    /// <summary>
    /// Facing is the marker's z rotation plus 180 degrees.
    /// </summary>
    public float Facing;

    /// <summary>
    /// The z angle that the next right-button drag step builds on.
    /// </summary>
    float lf;

    /// <summary>
    /// Mouse y captured by the previous Update, used as the reference for rotation.
    /// </summary>
    float lasty;

    public bool ScaleArmy;

    public Transform Parent;

    public float scale;

    // Use this for initialization
    void Start () {

        MyTrans = transform.GetComponent<RectTransform>();

        Facing = MyTrans.localEulerAngles.z + 180;

        lf = MyTrans.localEulerAngles.z;

    }
	
	// Update is called once per frame
	void Update () {

        if (!ScaleArmy)
        {
            float px = MyTrans.sizeDelta.x * MyTrans.localScale.x;
            float py = MyTrans.sizeDelta.y * MyTrans.localScale.y / 2;

            MapCord = new Vector2((MyTrans.localPosition.x / Father.sizeDelta.x - 0.5f) * 2, (MyTrans.localPosition.y / Father.sizeDelta.y - 0.5f) * 2);

            // Inversely proportional to the parent's scale: a parent scale of 0.5 gives 0.05, and
            // 2 gives 0.0125.
            scale = 0.025f / Father.localScale.x;

            lasty = Input.mousePosition.y;
        }
        else
        {
            MyTrans.localPosition = Parent.localPosition;
            MyTrans.localEulerAngles = Parent.localEulerAngles;
        }

    }

    public void OnDrag()
    {

        if (!ScaleArmy)
        {
            if (Input.GetKey(KeyCode.Mouse0))
            {
                float px = MyTrans.sizeDelta.x + 3;
                float py = MyTrans.sizeDelta.y / 2 + 3;

                transform.position = Input.mousePosition;

                MyTrans.localPosition = MyTrans.localPosition;
            }

            if (Input.GetKey(KeyCode.Mouse1))
            {

                Vector3 yp = MyTrans.eulerAngles;

                // Moving the mouse up 10 pixels since the last Update subtracts 10 degrees from
                // the stored angle.
                yp.z = lf - (Input.mousePosition.y - lasty);

                MyTrans.localEulerAngles = yp;

                // Stores the result so the next drag frame continues from this angle.
                lf = MyTrans.eulerAngles.z;

                Facing = MyTrans.eulerAngles.z + 180;

            }


        }
    }


}
