/*
 * Drives one player weapon each frame. It reads the attack and reload keys, decides whether the
 * gun fires, spawns projectile objects from the camera with random spread, and tracks magazine and
 * reserve ammunition. It writes its handgun, melee, firing and reload state onto an AnimateGun
 * component on GunAnimator, and reads aiming and sprinting back from it. Fire timing, reload
 * timing and spread share the timer, reloadtimer and currentdiv fields, so the order inside Update
 * matters: input sets firing, a reload may run, and a shot leaves only when not reloading.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;


public class FPSWeapon : MonoBehaviour
{
	[System.Serializable]
	public class AmmoType
	{
		public string AmmoName;
		public int CurrentAmount;
		
	}
	
	//Ammo And Weapon Info
		public Sprite Icon;
		/// <summary>
		/// ClipAmmo is magazine capacity and CurrentClipAmmo is the rounds loaded; CurrentTotalAmmo
		/// is the reserve that reloads draw from.
		/// </summary>
		public int ClipAmmo = 40;
		public int CurrentClipAmmo = 40;
		public int MaxAmmo = 200;
		public int CurrentTotalAmmo = 40;
		public bool InfinteAmmo;
		public Transform Aimer;


	/// <summary>
	/// Fills the magazine whatever the inspector value of CurrentClipAmmo is, and arms semi-auto so
	/// the first press fires. It also schedules the first reload sound for 0.26 s into a reload.
	/// </summary>
	void Start()
	{
		AudioPlayed = true;
		scounter = .26f;
		semifire = true;
		// Hip-fire cap until GunAnimator reports aiming.
		curmaxdiv = maxDivergence;
		CurrentClipAmmo = ClipAmmo;
		Flash.gameObject.SetActiveRecursively(false);
	}
	//**Sounds **//
		public AudioClip[] ReloadSounds;

	//Type of Weapon
		public bool HandGun;
		public bool Melee;
		public bool SemiAuto;
		public bool Shotgun;
		public bool SniperMode;
		public GameObject ScopeUI;
		public GameObject CrossUI;
		public GameObject[] Models;
		/// <summary>
		/// Projectiles spawned per shotgun shot; the shot still uses one round.
		/// </summary>
		public int ShotGunPellets;
		public float ShotGunDiv;

		//Weapon Properties
		public float SoundVolume = .8f;
		/// <summary>
		/// Seconds between shots; also sets how long the muzzle flash stays on and the melee
		/// wind-up in Update.
		/// </summary>
		public float FireRate = .1f;
		public float ReloadTime = 1f;
		/// <summary>
		/// Spread values are degrees of random rotation on each axis, applied through SprayDir.
		/// </summary>
		public float DivergenceFirstShot = .1f;
		public float DivergenceFirstShotAim = .1f;
		public float DivergencePerShot = .1f;
		public float DivergenceRecoverySpeed = 4f;
		public float maxDivergence = 3;
		public float maxDivergenceAim = 1;
		public GameObject Projectile;

		//Attach
		public Transform GunAnimator;
		public Transform Flash;
		public float PitchVar = .01f;
		public AudioClip GunSound;
		public Transform Cam;
		public Text AmmoUI;
		public Text GunName;
		public GameObject RPG;
		public bool IsLoud;
		public int MyAmmoType;
		public int AmmoAdd = 100;
		//End of Variables


		//Private Variables
		float reloadtimer = 0f;
		float firstdiv;
		public float curmaxdiv;
		float Maxdiv = 0f;
		public AudioSource audioS;
		public AudioSource audioR;


		/// <summary>
		/// Counts down from FireRate after each shot; a new shot needs it at or below zero.
		/// </summary>
		float timer = 0f;
		public bool firing;
		/// <summary>
		/// Spread built up by sustained fire, capped at curmaxdiv.
		/// </summary>
		float currentdiv = 0f;
		bool AutoReload;
		bool reloading;
		/// <summary>
		/// Frame counter; fire input is ignored until it passes 10.
		/// </summary>
		int count;
		/// <summary>
		/// Set again only when the attack key is released, so each press fires once in semi-auto.
		/// </summary>
		bool semifire;
		/// <summary>
		/// Reload time at which the next reload sound plays; soundid is the index of that sound.
		/// </summary>
		float scounter;
		int soundid;
		/// <summary>
		/// Time since firing began for the current shot; gates the melee wind-up.
		/// </summary>
		float DelayTimer;
		bool AudioPlayed;
		bool inactive;
		bool vrfire;
	//END OF PRIVATE VARIABLES 

	void Update()
	{
		// AnimateGun is looked up every frame; later steps use "a" whenever GunAnimator is set, so
		// that transform must carry an AnimateGun. Without a GunAnimator "a" stays null.
		AnimateGun a = GunAnimator ? (AnimateGun)GunAnimator.GetComponent("AnimateGun") : null;
		if (a)
		{
			if (a.Aiming == true)
			{
				if (CrossUI) { if(CrossUI.gameObject.activeInHierarchy) {CrossUI.gameObject.SetActive(false); }}
			}
			else
			{
				if (CrossUI) { if (!CrossUI.gameObject.activeInHierarchy) {  CrossUI.gameObject.SetActive(true); } }
			}
			if (HandGun == true)
			{
				a.HandGun = true;
			}
			else
			{
				a.HandGun = false;
			}
			if (Melee == true)
			{
				a.Melee = true;
			}
			else
			{
				a.Melee = false;
			}
		}
		// Sniper mode hides every model and shows the scope overlay, and leaving it restores them.
		// The active state of Models[0] tells whether the swap is still due, so it runs once per
		// change. ScopeUI and CrossUI must be assigned whenever Models is non-empty.
		if (Models.Length > 0)
		{
			if (SniperMode == true)
			{
				if (Models[0].activeInHierarchy == true)
				{
					ScopeUI.SetActive(true);
					CrossUI.SetActive(false);
					for (int i = 0; i < Models.Length;i++)
					{
						Models[i].SetActive(false);
					}
				}
			}
			else
			{
				if (!Models[0].activeInHierarchy)
				{
					ScopeUI.SetActive(false);
					CrossUI.SetActive(true);
					for (int i = 0; i < Models.Length; i++)
					{
						Models[i].SetActive(true);
					}
				}
			}
		}
		count += 1;

		if (Aimer)
		{
			Aimer.GetComponent<RectTransform>().position = Input.mousePosition;
		}

		if (count > 10)
		{
			if (SemiAuto)
			{

				if (Input.GetKeyUp(CustomControl.Attack))
				{
					semifire = true;
				}

				bool semicheck = false;
				if (Input.GetKey(CustomControl.Attack))
				{
					semicheck = true;
				}

				// A semi-auto shot needs the key held, rounds in the magazine, the release flag
				// and a time scale of exactly 1, so nothing fires while the game is paused or
				// slowed.
				if (semicheck && CurrentClipAmmo > 0 && semifire && Time.timeScale == 1f)
				{
					semifire = false;
					bool sprint = false;
					if (GunAnimator)
					{
						if (a.IsSprinting)
						{
							sprint = true;
						}
						if (a.Aiming == true)
						{
							curmaxdiv = maxDivergenceAim;
							firstdiv = DivergenceFirstShotAim;
						}
						else
						{
							firstdiv = DivergenceFirstShot;
							curmaxdiv = maxDivergence;
						}
					}

					
					// Sprinting blocks the shot but still uses up the press.
					if (!sprint)
					{
						firing = true;
					}
					else
					{
						firing = false;
					}
				}
			}
			else
			{
				// Automatic fire sets firing again on every frame the key is held; the shot code
				// clears it after each round.
				if (CurrentClipAmmo > 0)
				{
					if (Input.GetKey(CustomControl.Attack))
					{
						bool sprint2 = false;
						if (GunAnimator)
						{
							if (a.IsSprinting)
							{
								sprint2 = true;
							}
							if (a.Aiming == true)
							{
								curmaxdiv = maxDivergenceAim;
								firstdiv = DivergenceFirstShotAim;
							}
							else
							{
								firstdiv = DivergenceFirstShot;
								curmaxdiv = maxDivergence;
							}
						}

						if (!sprint2)
						{
							firing = true;
						}
						else
						{
							firing = false;
						}
					}
					else
					{
						firing = false;
					}
				}
			}
		}
		if (CurrentClipAmmo <= 0)
		{
			firing = false;
		}
		timer -= Time.deltaTime;
		// The flash is hidden once timer has fallen 0.04 s below FireRate, because timer is reset
		// to FireRate at each shot.
		if (timer <= FireRate - .04)
		{
			Flash.gameObject.SetActiveRecursively(false);
		}

		bool TryReload = false;
		//Manual Reload
		if (Melee == false)
		{
			if (Input.GetKeyDown(KeyCode.R))
			{
				TryReload = true;
			}
			if (TryReload && CurrentClipAmmo < ClipAmmo && CurrentTotalAmmo > 0)
			{
				//Manual reload
				reloading = true;
			}
		}
		//Check if we are going to reload or since we are empty
		if (GunAnimator)
		{
			if (firing)
			{
				a.Firing = true;
			}
			// Sniper mode never reloads automatically; it needs the R key.
			if (CurrentClipAmmo <= 0 && CurrentTotalAmmo > 0 && SniperMode == false)
			{
				//Auto reload
				reloading = true;
			}
			//Do Reload
			if (CurrentTotalAmmo > 0)
			{
				if (reloading)
				{
					a.Reload = true;
					// The animator's reload flag drops 0.4 s before the reload completes.
					if (reloadtimer > ReloadTime - .4f)
					{
						a.Reload = false;
					}
				}
				else
				{
					a.Reload = false;
				}
			}
			//RELOAD
			if (CurrentTotalAmmo > 0)
			{
			if (reloading == true)  
			{
					reloadtimer += Time.deltaTime;     
					if (ReloadSounds.Length > 0)
					{
						if (reloadtimer >= scounter)
						{
							if (soundid < ReloadSounds.Length)
							{
								// Reload sounds are spread over the reload. The first plays at
								// 0.26 s and each next one ReloadTime/count − 0.2 s later, so
								// ReloadTime 1 with two sounds plays at 0.26 s and 0.56 s.
								scounter += ((ReloadTime / ReloadSounds.Length)-.2f);
								audioR.clip = ReloadSounds[soundid];
								audioR.Play();

								soundid += 1;
							}

						}
					}
					if (RPG)
					{
						// The RPG model reappears halfway through the reload.
						if (reloadtimer >= ReloadTime * .5f)
						{

							if (!RPG.activeInHierarchy)
							{
								RPG.SetActive(true);
							}
						}
					}
				    if (reloadtimer >= ReloadTime)  
				    {     
				    	reloadtimer = 0 ;     
				    	reloading = false;     
				    	// For example, with ClipAmmo 40, a loaded 10 and a reserve of 20: refilled
				    	// is min(40, 30) = 30, and the reserve becomes 20 − 30 = −10, which the
				    	// clamp below raises to 0.
				    	int refilledClip = Mathf.Min(ClipAmmo, CurrentClipAmmo + CurrentTotalAmmo); 

				    	CurrentTotalAmmo -= (ClipAmmo - CurrentClipAmmo);     
				    	CurrentClipAmmo = refilledClip;     

				    	CurrentTotalAmmo = Mathf.Max(0, CurrentTotalAmmo);
						scounter = .26f;	
						soundid = 0;

				   	}  
					
				}
			}//END OF RELOAD
		}
		// Infinite ammo refills the reserve every frame; the magazine still empties and reloads.
		if (InfinteAmmo == true && CurrentTotalAmmo < MaxAmmo)
		{
			CurrentTotalAmmo = MaxAmmo ;	 
		}
		
		// Shots leave only when not reloading; otherwise the spread recovers in the else branch.
		if (firing && CurrentClipAmmo > 0 && reloading == false)
		{
			DelayTimer += Time.deltaTime;
			float MeleeTime = 0f;
			if (Melee)
			{
				MeleeTime = FireRate * .4f;
			}
			// The shot sound leads the hit for melee. With FireRate 0.5, MeleeTime is 0.2, so the
			// sound plays at 0.14 s and the hit lands at 0.2 s.
			if (timer <= 0 && AudioPlayed == true && DelayTimer > MeleeTime*.7f)
			{
				AudioPlayed = false;
				if (!audioS)
				{
					// Without audioS, the object's own AudioSource is used; pitch varies randomly
					// within ±PitchVar/2 around 1.
					GetComponent<AudioSource>().pitch = 1f + (UnityEngine.Random.value * PitchVar - PitchVar * 0.5f);
					GetComponent<AudioSource>().clip = GunSound;
					GetComponent<AudioSource>().Play();
				}
				else
				{
					audioS.volume = SoundVolume;
                    audioS.pitch = 1f + (UnityEngine.Random.value * PitchVar - PitchVar*0.5f);
					audioS.clip = GunSound;
					audioS.Play();
					
				}

			}
			if (timer <= 0 && DelayTimer > MeleeTime)
			{
				// The round, timer and firing flag are spent only when a Projectile is set; the
				// flash and spread below still apply without one.
				if (Projectile)
				{
					DelayTimer = 0f;
					AudioPlayed = true;
					firing = false;
					timer = FireRate;
					CurrentClipAmmo -= 1;
					if (CurrentClipAmmo <= 0)
					{
						AutoReload = true;
					}
					if (RPG)
					{
						RPG.SetActive(false);
					}
					// Every projectile starts at the camera position and rotation.
					Vector3 pos = Cam.transform.position;
					Quaternion q = Cam.transform.rotation; 
					if (Shotgun == false)
					{
						GameObject obj = Instantiate(Projectile, pos, q);
						// With an Aimer, the projectile is turned toward whatever lies under the
						// mouse cursor before spread is added.
						if (Aimer)
						{
							Camera ca = Cam.GetComponent<Camera>(); 
							Ray ray = ca.ScreenPointToRay(Input.mousePosition); 
							RaycastHit hit = new RaycastHit();
							// When the ray misses, the projectile is aimed at the ray's point
							// 100 units out before spread is added.
							if (!Physics.Raycast(ray, out hit, 100))
							{
								hit.point = ray.origin + ray.direction * 100;
							}
							obj.transform.LookAt(hit.point);

						}
						obj.transform.Rotate(SprayDir());
					}
					else
					{
						for (int d = 0; d < ShotGunPellets; d++)
						{
							GameObject obj = Instantiate(Projectile, pos, q);
							obj.transform.Rotate(SprayShotGun());
						}
					}
				}
				//Flash
				if (Melee == false)
				{
					Vector3 euler = Flash.eulerAngles;
					// The flash turns 55 degrees each shot so consecutive flashes differ.
					euler.z += 55f;
					Flash.eulerAngles = euler;
					Flash.gameObject.SetActiveRecursively(true);
				}

				float Div = DivergencePerShot;
				// The increment is halved only when currentdiv exactly equals maxDivergenceAim.
				if (currentdiv == maxDivergenceAim)
				{
					Div *= .5f;
				}
				//Divergence
				if (currentdiv < curmaxdiv)
				{
					currentdiv += Div;
				}
				else
				{
					currentdiv = curmaxdiv;
				}
			}
		}
		else
		{
			if (currentdiv > 0)
			{
				// Spread decays at DivergenceRecoverySpeed per second while not shooting, then
				// snaps to 0.
				currentdiv -= Time.deltaTime * DivergenceRecoverySpeed;
			}
			else
			{
				currentdiv = 0;
			}
		}
	}
	
	private Vector3 SprayDir()
	{
		Vector3 dir = Vector3.zero;
		// Each axis gets a uniform angle in ±(currentdiv + firstdiv); with currentdiv 1 and
		// firstdiv 0.1 that is between −1.1 and 1.1 degrees.
		dir.x = (1f - 2f * UnityEngine.Random.value) * (currentdiv + firstdiv);
		dir.y = (1f - 2f * UnityEngine.Random.value) * (currentdiv + firstdiv);
		return dir;
	}
	
	private Vector3 SprayShotGun()
	{
		Vector3 dir = Vector3.zero;
		// Shotgun pellets ignore the built-up spread and use the fixed ShotGunDiv on each axis.
		dir.x = (1f - 2f * UnityEngine.Random.value) * ShotGunDiv;
		dir.y = (1f - 2f * UnityEngine.Random.value) * ShotGunDiv;
		return dir;
	}

	void OnGUI()
	{
		string line = string.Empty + CurrentClipAmmo;
		if (Melee)
		{
			line = "--";
		}
		string text = string.Empty;
		if (InfinteAmmo)
		{
		  text = "Ammo: " + line + "/--";
		}
		else
		{
			text = "Ammo: " + line + "/" + CurrentTotalAmmo;
		}
		// Shows the ammo line at 1/1.3 of the screen width, 60 pixels above the bottom.
		GUI.Label(new Rect(Screen.width / 1.3f, Screen.height - 60, 600, 50), text);

		

	}

	void OnDisable()
	{
		// Leaving the weapon drops sniper mode, hides the scope and shows the models again, so the
		// next weapon starts unscoped.
		SniperMode = false;
		AnimateGun a = GunAnimator ? (AnimateGun)GunAnimator.GetComponent("AnimateGun") : null;
		if (ScopeUI)
		{
			ScopeUI.SetActive(false);
		}
		if (Models.Length > 0)
		{
			if (!Models[0].activeInHierarchy)
			{
				for (int i = 0; i < Models.Length; i++)
				{
					Models[i].SetActive(true);
				}
			}
		}
	}

	void OnEnable()
	{

	}
}
