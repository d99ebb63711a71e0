using UnityEngine;

/// <summary>
/// Mouse look c#.
/// </summary>
public class MousetimeC : MonoBehaviour {
	
	/// <summary>
	/// Axes that can be clamped.
	/// </summary>
	enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }

	private RotationAxes axes = RotationAxes.MouseXAndY;


	/// <summary>
	/// The networked.
	/// </summary>
	public bool networked;
	
	/// <summary>
	/// The mouse sensitivity.
	/// </summary>
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;

	public float minimumX = -360F;
	public float maximumX = 360F;
	
	public float minimumY = -60F;
	public float maximumY = 60F;

	public float smoothTimeX = 20F;
	public float smoothTimeY = 5F;

	/// <summary>
	/// The clamp Y axis.
	/// </summary>
	public bool clampY = true;

	/// <summary>
	/// The clamp X axis.
	/// </summary>
	public bool clampX;

	/// <summary>
	/// The parent.
	/// </summary>
	private MousetimeC Parent;
	
	[HideInInspector]
	/// <summary>
	/// The rotation X.
	/// </summary>
	public float rotationX = 0F;
	[HideInInspector]

	/// <summary>
	/// The rotation Y.
	/// </summary>
	public float rotationY = 0F;

	/// <summary>
	/// Whether the parent look script is disabled.
	/// </summary>
	private bool parentDisabled;
	
	/// <summary>
	/// Sensitivity and smoothing come from saved player settings; the inspector values are
	/// overwritten here.
	/// </summary>
	void Start ()
	{
		sensitivityX = PlayerPrefs.GetFloat ("ms",1f);
		sensitivityY = PlayerPrefs.GetFloat ("ms",1f);


		// The saved value is shifted and capped at 9.9 before it is inverted, so the speed never
		// reaches zero. With the default 2.5, sen is 2.4 and the smoothing speed becomes 7.6.
		float sen  = PlayerPrefs.GetFloat ("mss", 2.5f) - 0.1f;//smooth
		sen = Mathf.Min(sen,9.9f);

		sen = (1f - (sen/10f)) * 10;

		Debug.Log ("smooth = " + sen);
		smoothTimeX =  sen;
		smoothTimeY =  sen;

		if (transform.parent)
						Parent = transform.parent.GetComponent<MousetimeC> ();
		// On a networked object, only the owning instance reads the mouse.
		if (networked)
						if (!GetComponent<NetworkView>().isMine)
								enabled = false;
		// Make the rigid body not change rotation
	    if (GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;
	}
	
	void LateUpdate ()
		{

		// The child stops turning while its parent look script is disabled. With no parent, parentDisabled
		// stays false.
		if (Parent)
						if (Parent.enabled) {
								parentDisabled = false;
						} else {
								parentDisabled = true;
						}
		

		if (!parentDisabled) {
			if (axes == RotationAxes.MouseX)
			{
			rotationX += Input.GetAxis("Mouse X") * sensitivityX;
			}
			else if (axes == RotationAxes.MouseXAndY)
			{
				rotationX += Input.GetAxis("Mouse X") * sensitivityX;
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
			}
			
			else if (axes == RotationAxes.MouseY)
			{
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
			}
			
			if (clampY)
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
			if (clampX)
				rotationX = Mathf.Clamp (rotationX, minimumX, maximumX);

			// Each axis moves toward its target by a fraction of the remaining angle per frame.
			// Unscaled time keeps the look responsive when the time scale is changed or set to
			// zero.
			transform.localEulerAngles =(
				(Vector3.up * Mathf.LerpAngle(transform.localEulerAngles.y, rotationX , Time.unscaledDeltaTime*smoothTimeX))
				
				+ (Vector3.right * Mathf.LerpAngle(transform.localEulerAngles.x, -rotationY , Time.unscaledDeltaTime*smoothTimeY)));

		}
	}
	

}
