/*
 * A supply crate falls at MoveSpeed until a downward raycast finds ground within GroundDst. It
 * then snaps onto the hit point, tilts to the surface normal, opens Lid, hides the parachute and
 * stores Landed and LandLocation in statics. On its first Update it draws a weapon id from
 * AllWeaponUnlocks. While the main camera is within DistancePickUp it refills health, adds ammo
 * and grants that weapon, hiding each content object. The static DropExpire timer runs during
 * battle and destroys the crate at ExpireTime, and OnGUI draws a marker and the countdown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class AirDropp : MonoBehaviour
{

	public float MoveSpeed=10;
	public float GroundDst=1;
	public GameObject Para;

	public Transform Lid;//// for rotating the cover of the crate

	public Transform[] InsideContents; // healthpack, gunpack, ammopack
	bool grounded;
	public LayerMask GroundCollision;
	public RaycastHit hit;
	public float DistancePickUp=2;
	public int WeaponUnlock;
	/// <summary>
	/// Each entry pairs a weapon id in x with the first round it may appear in y, so (3, 2) makes
	/// weapon 3 eligible from round 2 onward.
	/// </summary>
	public Vector2[] AllWeaponUnlocks;

	public static bool Landed;
	public static Vector3 LandLocation;
	public float pdist;
	//pickedup Item Checks
	public bool HpPickedUp;
	public bool AmmoPicked;
	public bool GunPickedUp;
	AnimateGun guns;

	//timers
	public float ExpireTime=160;
	float dtimer;

	bool GenWeap;


	public Texture icon;
	public static bool DestroyDrops;
	bool ShowIcon;
	public static List<int> SpawnedUnits;
	public static float DropExpire;

	// Use this for initialization
	bool playerinrange;
	void Start ()
	{
		// DropExpire and SpawnedUnits are static, so every crate that starts resets the countdown
		// and the list for all crates.
		DropExpire = 0;
		ShowIcon = true;
		GenWeap = true;
		SpawnedUnits = new List<int>();
		guns = GameObject.FindGameObjectWithTag("gunanim").GetComponent<AnimateGun>();
		DestroyDrops = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (InGameMenu.BattleStarted)
		{
			DropExpire+= Time.deltaTime;
		}
		// If the camera never came within 120 units of the crate before it expires, it also sets
		// InvasionGame.killsoldiers.
		if (DropExpire >= ExpireTime)
		{
			if (!playerinrange)
			{
				InvasionGame.killsoldiers = true;
				Debug.Log("killing soldiers");
			}
			Destroy(this.gameObject);
		}
		if (DestroyDrops)
		{
			DestroyDrop();
		}
		// The draw runs once, on the first frame, so it uses the round number current at that
		// moment.
		if (GenWeap)
		{
			GenWeap = false;
			List<int> selection = new List<int>();
			for (int i = 0; i < AllWeaponUnlocks.Length; i++)
			{
			if(AllWeaponUnlocks[i].y <= InvasionGame.CurrentRound)
				{
					selection.Add((int)AllWeaponUnlocks[i].x);
				}
			}
			if (selection.Count >0)
			{
				System.Random rng = new System.Random();
				WeaponUnlock = selection[rng.Next(0, selection.Count)];
			}
			else
			{
				// With no eligible weapon the gun pack is hidden and counts as taken.
				InsideContents[1].gameObject.SetActive(false);
				GunPickedUp = true;
			}
		}

		// Pickup checks stop once all three flags are set; health only counts as taken on a visit
		// that actually heals.
		if (!(HpPickedUp & AmmoPicked & GunPickedUp))
		{
			pdist = Vector3.Distance(this.transform.position, Camera.main.transform.position);
			if (pdist < 120)
			{
				playerinrange = true;
			}
			if (pdist < DistancePickUp)
			{
				bool HaveTakenAnything = false;
				ShowIcon = false;
				if (!HpPickedUp)
				{
					if (PlayerControl.Dude.Sold.HP < PlayerControl.Dude.Sold.MyMaster.UnitHealth)
					{
						PlayerControl.Dude.Sold.HP = PlayerControl.Dude.Sold.MyMaster.UnitHealth;
						HpPickedUp = true;
						InsideContents[0].gameObject.SetActive(false);
					}
				
				}
				if (!AmmoPicked)
				{
					// Every active weapon below MaxAmmo gets one AmmoAdd, and the ammo pack is
					// used up even if no weapon needed ammo.
					for (int i = 0; i < guns.ActiveWeapons.Count; i++)
					{
						FPSWeapon fps = guns.Weapons[guns.ActiveWeapons[i]].gameObject.GetComponent<FPSWeapon>();
						if (fps.CurrentTotalAmmo < fps.MaxAmmo)
						{
							fps.CurrentTotalAmmo += fps.AmmoAdd;
						}
					}
					InsideContents[2].gameObject.SetActive(false);
					AmmoPicked = true;
					HaveTakenAnything = true;
				}
				if (!GunPickedUp)
				{
					if (WeaponUnlock >= 0)
					{
						if (!guns.ActiveWeapons.Contains(WeaponUnlock))
						{
							AnimateGun.AddWeaponNow(WeaponUnlock);
						}
						HaveTakenAnything = true;
					}
				}
				// The gun pack is hidden and marked taken on any frame in range, whether or not a
				// weapon was granted.
				InsideContents[1].gameObject.SetActive(false);
				GunPickedUp = true;
				if (HaveTakenAnything)
				{
					this.gameObject.GetComponent<AudioSource>().Play();
				}
			}
		}
		if (!grounded)
		{
			hit = new RaycastHit();
			// The ray starts 10 units above the crate, so hit.distance minus 10 is its height
			// above ground; a hit at 10.8 gives 0.8, which lands it when GroundDst is 1.
			if (Physics.Raycast(this.transform.position + Vector3.up * 10,Vector3.down,out hit, 100, GroundCollision))
			{// gets close to ground then sticks
				if (hit.distance-10 <= GroundDst)
				{
					grounded = true;
					this.transform.position = hit.point;
					Lid.eulerAngles = new Vector3(-20, Lid.eulerAngles.y, Lid.eulerAngles.z); 
					transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
					Landed = true;
					LandLocation = this.transform.position;
					Para.SetActive(false);
				}
			
			}
		}
		if (!grounded)
		{
			this.transform.position += (Vector3.down * MoveSpeed * Time.deltaTime);
		}
	}

	void OnGUI()
	{
		Vector3 Camnorm;
		Vector3 Pos = (transform.position - Camera.main.transform.position);
		Camnorm = Pos.normalized;
		// A positive dot product means the crate is in front of the camera, so no icon is drawn
		// for crates behind the view.
		if (Vector3.Dot(Camnorm,Camera.main.transform.forward) > 0)
		{
			Vector3 p = Camera.main.WorldToViewportPoint(this.transform.position);
			// Viewport y grows upward while GUI y grows downward, hence the flip.
			p.y = (1 - p.y) * Screen.height;
			p.x = (p.x) * Screen.width;

			int size = Screen.width / 50;

			GUI.DrawTexture(new Rect(p.x - (size / 2), p.y - (size / 2), size, size), icon);
		}
		// Remaining whole seconds are split into minutes and seconds: ExpireTime 160 and
		// DropExpire 35.4 give 124, so minute 2 and timer 4, shown as 2:04 with the pad.
		float timer = (int)(ExpireTime - DropExpire);
		float minute=0;
		if (timer > 60)
		{
			minute = (int)(timer/60);
			timer -= (minute * 60);
		}

		
		if (InGameMenu.BattleStarted)
		{
			GUI.color = Color.red;
			string pad="";
			if (timer < 10)
			{
				pad = "0";
			}
			GUI.Label(new Rect(Screen.width / 2, Screen.height - 60, 800, 60), "Air Drop Expires In: " + minute+":"+pad+timer);
		}
	}
	void DestroyDrop()
	{
		GameObject.Destroy(this.gameObject);
	}
}
