/*
 * Free-flying camera in which the movement keys from CustomControl ease three speed factors toward
 * plus or minus mx with Mathf.Lerp. It uses unscaled delta time, so the camera still moves when
 * the time scale is zero. After each move the position is clamped between 1 and 150 units above
 * the ground found by a vertical raycast, and kept inside a square around the shifted grid centre.
 * LoadMenu sets the static Loading, which stops movement and lets OnGUI draw a black loading
 * screen. The static AutoMode also stops movement.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class ExtendedFlycam : MonoBehaviour
{
	private float rotationX = 0.0f;
	private float rotationY = 0.0f;
	public GameObject Menu;
	public GameObject Slider;
	public GameObject ChuckErr;
	public MousetimeC ms;
	public Vector3 norm;
	public float slow;
	public float Acceleration=1;
	float fwdacc, sideacc,vertacc;
	public LayerMask GroundCollision;
	public static bool Loading;
	public AsyncOperation asyn;
	public Texture2D FadeTXT;

	public static bool AutoMode;
	public float cameraSensitivity = 90;
	public float climbSpeed = 4;
	public float normalMoveSpeed = 10;
	public float slowMoveFactor = 0.25f;
	public float fastMoveFactor = 3;
	public float AccelerationBoost = 1;

	public float CamRestrict=100;
	float mx=1;
	public bool DisableCulling;
	// Use this for initialization
	void Start(){

		Loading = false;
		Screen.lockCursor = true;
		// A 1x1 black texture that OnGUI stretches over the whole screen while loading.
		FadeTXT = new Texture2D(1, 1);
		FadeTXT.SetPixel(0, 0, Color.black);
		FadeTXT.Apply();
	}
	// Update is called once per frame
	void Update()
	{

		Vector3 OldPos = transform.position;
		if ((!Loading) & (!AutoMode))       // set for pause menu
		{
			#region movement

			if (Input.GetKey(CustomControl.MoveForward))
			{
				// With normalMoveSpeed 10 and a 0.02 s frame the lerp factor is 0.2, so fwdacc
				// goes 0, 0.2, 0.36 and on toward mx; only forward motion is scaled by
				// AccelerationBoost.
				fwdacc = Mathf.Lerp(fwdacc, mx, Time.unscaledDeltaTime * normalMoveSpeed*AccelerationBoost);
			}

			else if (Input.GetKey(CustomControl.MoveBackWard))
			{
				fwdacc = Mathf.Lerp(fwdacc, -mx, Time.unscaledDeltaTime * normalMoveSpeed * AccelerationBoost);
			}
			else
			{
				fwdacc = Mathf.Lerp(fwdacc, 0, Time.unscaledDeltaTime * normalMoveSpeed * AccelerationBoost);
			}
			if (Input.GetKey(CustomControl.MoveRight))
			{
				sideacc = Mathf.Lerp(sideacc, mx, Time.unscaledDeltaTime * normalMoveSpeed);
			}
			else if (Input.GetKey(CustomControl.MoveLeft))
			{
				sideacc = Mathf.Lerp(sideacc, -mx, Time.unscaledDeltaTime * normalMoveSpeed);
			}
			else
			{
				sideacc = Mathf.Lerp(sideacc, 0, Time.unscaledDeltaTime * normalMoveSpeed);
			}

			if (Input.GetKey(CustomControl.MoveUp))
			{
				vertacc = Mathf.Lerp(vertacc, mx, Time.unscaledDeltaTime * normalMoveSpeed);
			}
			else if (Input.GetKey(CustomControl.MoveDown))
			{
				vertacc = Mathf.Lerp(vertacc, -mx, Time.unscaledDeltaTime * normalMoveSpeed);
			}
			else
			{
				vertacc = Mathf.Lerp(vertacc, 0, Time.unscaledDeltaTime * normalMoveSpeed);
			}

			transform.position += transform.forward * (normalMoveSpeed * fwdacc) * Time.unscaledDeltaTime;
			transform.position += transform.right * (normalMoveSpeed * sideacc) * Time.unscaledDeltaTime;
			transform.position += transform.up * (normalMoveSpeed * vertacc) * Time.unscaledDeltaTime;

			// mx is set after this frame's move, so pressing sprint changes the target from the
			// next frame.
			if (Input.GetKey(CustomControl.Sprint))
			{
				mx = fastMoveFactor;
			}
			else
			{
				mx = 1;
			}
			#endregion


			Vector3 p = transform.position;
			int PointOn = UnitGrid.GetGridPosition(p);
			float gs = UnitGrid.gs / 2;

			Vector3 center = UnitGrid.GridCenter;
				center.x += gs;
				center.z += gs;

			float Floor = GetGroundHeight(PointOn,p);
		
			// With a floor at 20, a height of 5 becomes 21 and a height of 300 becomes 170.
			p.y = Mathf.Min( Floor + 150, Mathf.Max(p.y, Floor +1));
			
			
			
			// keep the camera inside the grid bounds
			float dts = (p.x - center.x);
			// With gs 2000, us 2 and CamRestrict 100, halfExtent is 500 and gc 400, so x and z
			// stay within 400 of the shifted centre.
			float halfExtent = (UnitGrid.gs * (1.0f / UnitGrid.us)) / 2;
			float gc = halfExtent - (CamRestrict);

			if (dts > gc)
			{
				Debug.Log(dts + " " + center.x);
				Debug.DrawLine(this.transform.position, center);
				p.x = center.x + (gc);
			}

			if (dts < -gc)
			{
				p.x = center.x - (gc);
			}

			dts = (p.z - center.z);
			if (dts > gc)
			{
				p.z = center.z + (gc);
			}

			if (dts < -gc)
			{
				p.z = center.z - (gc);
			}
			transform.position = p;


			if (Input.GetKeyDown(KeyCode.End))
			{
			}
		}
	}
	public void LoadMenu()
	{
		Loading = true;
		Application.backgroundLoadingPriority = ThreadPriority.High;
	asyn = SceneManager.LoadSceneAsync("MainMenu");
	}
	float GetGroundHeight(int GridPoint,Vector3 pos)
	{
		RaycastHit hit = new RaycastHit();

		Vector3 Point = transform.position;
		Point.y = 2000;
		// The ray starts at height 2000 over the camera's x and z; if it hits nothing, hit keeps
		// its default and the floor reads as 0.
		Physics.Raycast(Point, Vector3.down,out hit, 99999f, GroundCollision);
		return hit.point.y;
	}

	void OnGUI()
	{
		if (Loading)
		{
			GUI.color = new Color(1, 1, 1, 1);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), FadeTXT);
			GUI.color = new Color(1, 1, 1, 1);
			GUI.skin.label.fontSize = 20;
			// asyn is assigned in LoadMenu in the same call that sets Loading, so it exists
			// whenever this label is drawn.
			GUI.Label(new Rect(10, 10, 600, 40), "Loading Menu.. " + (int)(asyn.progress * 100) + "%");
		}
	}
}
