/*
 * Runs the player's side of a battle each frame: a ray from the camera picks the soldier under the
 * crosshair, the possess key hands that soldier to the player, and the camera, movement, block,
 * attack and number-key orders then drive it and the rallied soldiers in AiToCommand. Static
 * fields carry state between frames and to and from other classes; the PlayerDamage, PlayerKill
 * and PlayerDeath counters are read into the HUD and reset to zero here. Update's order matters:
 * selection runs before the possession switch, so the switch takes the soldier chosen on earlier
 * frames. A change of Posses is spotted by comparing it with lastp, which sets the camera up or
 * tears it down exactly once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using static CharacterRenderer;

public class PlayerControl : MonoBehaviour {
	public Transform Cam;
	public Transform UnitCam;
	public GameObject PlayerRangeProjector;
	public GameObject ArrowLocator;
	public GameObject PressV;
	public Text DamageInd;
	public Text KillInd;
	public Text DeathInd;
	public Text KillsText;
	public Text DeathsText;
	/// <summary>
	/// True while the player controls a soldier; the possess key toggles it, and Update forces it
	/// false during cinematics, before the battle starts or while AutoCinematic runs.
	/// </summary>
	public static bool Posses;
	public GameObject PossessMessage;
	/// <summary>
	/// Value of Posses when the last switch was handled; while it differs from Posses, the enter or
	/// leave setup runs and the selection ray is skipped.
	/// </summary>
	bool lastp;
	public MousetimeC mousecam;
	public ExtendedFlycam fly;
	public static Vector3 PlayerInput;
	/// <summary>
	/// The soldier currently possessed; it is set when possession starts, and cleared when it ends
	/// and in OnDestroy.
	/// </summary>
	public static CharacterTransform Dude;
	//visuals
	public Transform HPUI;
	public Transform CrossHair;
	public Image bar;
	public Text Txt;
	//block 
	float btimer;
	bool blocking;
	public static bool PlayerAttack;
	//player move
	public static Vector3 PlayerMove;
	//rally
	public static bool PlayerRally;
	public static float playerinfluence;
	public int Team = 2;
	public int MaxAi = 100; //total for both teams
	public float PlayerInfluence = 10f;
	/// <summary>
	/// Soldiers that receive the number-key orders; it is emptied by order 6 and by CancelOrders.
	/// </summary>
	public static List<CharacterTransform> AiToCommand;
	public Transform OrderOptions;
	public AudioClip CrowdResponse;
	public AudioSource CSound;
	float ctimer;
	bool playsound;
	public static bool PlayerOrdered;
	public LayerMask RayLay;
	public static Vector3 PlayerLook;
	public Text Rallied;
	public Text[] Orders;
	public Color Selected;
	public Color Normal;
	/// <summary>
	/// Result of the selection ray; it can be null or hold a null HitDude when nothing is under the
	/// crosshair.
	/// </summary>
	public MassProjectile.RayHit SelectedDude;
	int prcount;
	float nulltimer;
	public static bool HoldGround;
	/// <summary>
	/// Never assigned, so it stays (0,0,0); it is used to test PlayerMove and to reset goal
	/// locations.
	/// </summary>
	Vector3 zero;
	public static int PlayerDamage;
	float pdtimer;
	float theight;
	int TotalDamage;
	public static string KillName;
	public static int PlayerKill;
	public static int totalPlayerKills;
	float ktimer;
	int TotalKills;
	float sclt;
	public static int PlayerDeath;
	float dtimer;
	int TotalDeaths;
	float dclt;
	public static bool Rallyold;
	int ro;
	public CompanyAI FpsAtStart;
	/// <summary>
	/// Orders needs at least seven entries when language 1 is selected, because index 6 is written.
	/// </summary>
	void Start ()
	{
		SelectedDude = null;
		if (Languages.SelectedLanguage == 1){
			Orders[0].text = "1. 集结";
			Orders[1].text = "2. 进攻目标";
			Orders[2].text = "3. 各就各位";
			Orders[3].text = "4. 坚守阵地";
			Orders[4].text = "5. 交给我";
			Orders[5].text = "6. 继续执行";
			Orders[6].text = "V. 取消";
			PossessMessage.GetComponent<Text>().text ="角色扮演: Right Click";
		}
		if (PressV){
			PressV.SetActive(false);
		}
		if (DamageInd){
			// Remembers the damage label's starting height, so each new damage number restarts its
			// rise from the same place.
			theight = DamageInd.rectTransform.localPosition.y;
		}
#pragma warning disable CS0618 // Type or member is obsolete
		CustomControl.LoadControls ();
#pragma warning restore CS0618 // Type or member is obsolete
		// Alpha is forced to 1 so the menu colours stay visible even if they were set transparent.
		Selected.a = 1;
		Normal.a = 1;
		for (int i = 0; i < Orders.Length; i += 1){
			Orders[i].color = Normal;
		}
		// The list is static, so each Start replaces whatever a previous instance left in it.
		AiToCommand = new List<CharacterTransform>();
		Posses = false;
	}
	void Update () {
		totalPlayerKills = TotalKills;
		// At battle start, if FpsAtStart is set, the player is put straight into that company's
		// first unit; Units must hold at least one entry.
		if (FpsAtStart!= null && InGameMenu.BattleStarted && !Posses) {
			SelectedDude = new MassProjectile.RayHit ();
			SelectedDude.HitDude = FpsAtStart.Units [0].Trans;
			InGameMenu.Cinimatic = false;
			Posses = true;
			AutoCinematic.AutoActive = false;
		}
		// Rallyold stays true for three Update calls after possession starts (ro counts 1, 2, 3),
		// then clears.
		if (Rallyold) {
			ro += 1;
			if (ro >= 3) {
				Rallyold = false;
				ro = 0;
			}
		}
		//ui code for kills
		if (KillsText){
			if (InGameMenu.Cinimatic || InGameMenu.inmenu){
				if (KillsText.gameObject.activeInHierarchy){
					KillsText.gameObject.SetActive(false);
					DeathsText.gameObject.SetActive(false);
				}
			}else{
				if (!KillsText.gameObject.activeInHierarchy){
					KillsText.gameObject.SetActive(true);
					DeathsText.gameObject.SetActive(true);
				}
			}
		}
		if (PressV){
			if (Posses && !OrderOptions.gameObject.activeInHierarchy){
				if (!PressV.activeInHierarchy){
					PressV.SetActive(true);
				}
			} else {
				if (PressV.activeInHierarchy){
					PressV.SetActive(false);
				}
			}
		}
		//force dude to attack
		if (Posses && Dude != null){
			Dude.Sold.ForceAttack = false;
			if (SelectedDude != null && SelectedDude.HitDude != null) {
				//determine distance of unit to get enimies
				if (SelectedDude.HitDude != null &&  SelectedDude.HitDude.Sold.Team != Dude.Sold.Team) {
					float ldst = Vector3.Distance (SelectedDude.HitDude.Position, Dude.Position);
					float ss = Dude.Sold.MyMaster.TrueWidth+Dude.Sold.MyMaster.TrueWidth*0.5f;
					ldst -= ss;
					if (ldst < Dude.Sold.MyMaster.UnitAttackRange || Dude.Sold.edst> Dude.Sold.MyMaster.UnitAttackRange+ss){
						Dude.Sold.ForceAttack = true;
						Dude.Sold.Enemy = SelectedDude.HitDude.Sold;
					}
				}
			}
		}
		if (KillsText){
			KillsText.text = "Player Kills: " + TotalKills;
			if (Languages.SelectedLanguage == 1){
				KillsText.text = "玩家消灭人数: " + TotalKills;
			}
		}
		if (DeathsText){
			DeathsText.text = "Player Deaths: " + TotalDeaths;
			if (Languages.SelectedLanguage == 1){
				DeathsText.text = "玩家牺牲人数: " + TotalDeaths;
			}
		}
		//update damageIndicator
		if (DamageInd) {
			// Any non-zero damage restarts the label, which then rises 40 units a second for 1.5 s
			// (about 60 units) and is hidden after that.
			if (PlayerDamage != 0){
				TotalDamage += PlayerDamage;
				DamageInd.gameObject.SetActive(true);
				DamageInd.text = string.Empty + PlayerDamage + " Damage";
				PlayerDamage = 0;
				pdtimer = 0;
				Vector3 lp = DamageInd.rectTransform.localPosition;
				lp.y = theight;
				DamageInd.rectTransform.localPosition = lp;
			}
			if (pdtimer < 1.5f){
				pdtimer += Time.deltaTime;
				DamageInd.rectTransform.localPosition += Vector3.up * Time.deltaTime * 40;
			}else {
				if (DamageInd.gameObject.activeInHierarchy){
					DamageInd.gameObject.SetActive(false);
				}
			}
		}
		if (KillInd) {
			// Kills reported in one frame all go into TotalKills, but only the latest KillName is
			// shown. The scale grows from 0.1 at 1.6 a second up to 0.65, reaching it after about
			// 0.34 s, and the label hides after 1.5 s.
			if (PlayerKill > 0){
				TotalKills += PlayerKill;
				KillInd.gameObject.SetActive(true);
				KillInd.text = "You Killed: " + KillName;
				ktimer = 0;
				Vector3 lscl = new Vector3(0.1f,0.1f,0.1f);
				KillInd.rectTransform.localScale = lscl;
				sclt = lscl.x;
				PlayerKill = 0;
			}
			if (ktimer <= 1.5f){
				ktimer += Time.deltaTime;
				sclt = Mathf.Min(0.65f,sclt + Time.deltaTime * 1.6f);
				Vector3 lscl = new Vector3(sclt,sclt,sclt);
				KillInd.rectTransform.localScale = lscl;
			}else{
				if (KillInd.gameObject.activeInHierarchy){
					KillInd.gameObject.SetActive(false);
				}
			}
		}
		if (DeathInd) {
			// Same growth as the kill label, but capped at 0.7 (reached after about 0.375 s) and
			// shown for 3 s.
			if (PlayerDeath > 0){
				TotalDeaths += PlayerDeath;
				DeathInd.gameObject.SetActive(true);
				dtimer = 0;
				Vector3 lscl = new Vector3(0.1f,0.1f,0.1f);
				DeathInd.rectTransform.localScale = lscl;
				dclt = lscl.x;
				PlayerDeath = 0;
			}
			if (dtimer <= 3f){
				dtimer += Time.deltaTime;
				dclt = Mathf.Min(0.7f,dclt + Time.deltaTime * 1.6f);
				Vector3 lscl = new Vector3(dclt,dclt,dclt);
				DeathInd.rectTransform.localScale = lscl;
			}else{
				if (DeathInd.gameObject.activeInHierarchy){
					DeathInd.gameObject.SetActive(false);
				}
			}
		}
		Rallied.text = "Soldiers Rallied: " + AiToCommand.Count;
		if (Languages.SelectedLanguage == 1){
			Rallied.text = "士兵集结: " + AiToCommand.Count;
		}
		if (ExtendedFlycam.Loading){
			fly.enabled = true;
		}
		//posseess msgs
		if (InGameMenu.BattleStarted && !Posses && !AutoCinematic.AutoActive) {
			if (SelectedDude != null){
				if (SelectedDude.HitDude != null){
					PossessMessage.SetActive(true);
				} else {
					PossessMessage.SetActive(false);
				}
			}
		} else {
			PossessMessage.SetActive(false);
		}
		// PlayerRally, raised by order 1, stays true until prcount passes 4, a handful of frames,
		// and then clears itself.
		if (PlayerRally) {
			if (prcount > 4) {
				prcount = 0;
				PlayerRally = false;
			}
			prcount += 1;
		}
		// Copies the inspector values into statics every frame.
		playerinfluence = PlayerInfluence;
		maxai = MaxAi;
		if (FpsAtStart!= null && InGameMenu.BattleStarted && !Posses) {
			SelectedDude = new MassProjectile.RayHit ();
			SelectedDude.HitDude = FpsAtStart.Units [0].Trans;
			InGameMenu.Cinimatic = false;
			Posses = true;
		}
		// With a soldier under the crosshair the key toggles possession; without one it can only
		// release. In FPS mode a possessed soldier cannot be released this way.
		if (Input.GetKeyUp (CustomControl.Possess) && InGameMenu.BattleStarted) {
			bool oki = true;
			bool fpss = false;
			if (FPSActivation.FpsModeActive && Posses){
				fpss = true;
			}
			if (SelectedDude != null || Posses ) {
				if (SelectedDude.HitDude != null) {
					if (!fpss){
						Posses = !Posses;
					}
				} else {
					if (Posses && !fpss){
						Posses = !Posses;
					}
				}
			}
		}
		// This forced release is picked up later in the same frame by the lastp comparison, which
		// tears the camera down.
		if (InGameMenu.Cinimatic || !InGameMenu.BattleStarted || AutoCinematic.AutoActive) {
			Posses = false;
			if (PossessMessage.activeInHierarchy){
				PossessMessage.SetActive(false);
			}
		}
		//targeting
		RaycastHit hit = new RaycastHit ();
		// PlayerLook is the world point aimed at, or 400 units straight ahead if the ray hits
		// nothing on RayLay.
		Physics.Raycast (Cam.position, Cam.forward, out hit, 9999f, RayLay);
		if (hit.transform){
			PlayerLook = hit.point;
		} else {
			PlayerLook = Cam.position + Cam.forward * 400;
		}
		//target a single unit
		if (SelectedDude != null && SelectedDude.HitDude != null)
			SelectedDude.HitDude.Sold.PlayerSelected = false;
		
		// Ray starts a little left of the camera; passing Dude keeps the held soldier from being
		// picked. It is not cast in the frame possession switches, so the switch takes the soldier
		// chosen before it.
		Vector3 plr = Cam.position;
		plr -= Cam.right * 0.1f;
		MassProjectile.RayHit previousSelected = SelectedDude;
		if (!InGameMenu.Cinimatic && InGameMenu.BattleStarted && !AutoCinematic.AutoActive && lastp == Posses) {
			if (Dude != null){
				SelectedDude = MassProjectile.RayCast (plr, Cam.forward, 200, Dude, true);
			} else {
				SelectedDude = MassProjectile.RayCast (plr, Cam.forward, 200, null, false);
			}
		}
		//to prevent "flashing in and out of being gucked when cotnrolling unit"
		if (!AutoCinematic.AutoActive && InGameMenu.BattleStarted && !InGameMenu.Cinimatic) {
			// A miss is ignored for up to 0.25 s by keeping the previous selection. After that the
			// null is accepted and the timer restarts.
			if (SelectedDude.HitDude == null) {
				nulltimer += Time.deltaTime;
				if (nulltimer < 0.25f) {
					SelectedDude = previousSelected;
				} else {
					nulltimer = 0;
				}
			} else {
				nulltimer = 0;
			}
		}
		// Aiming at a soldier overrides the raycast point, so orders target the exact spot hit on
		// that soldier.
		if (SelectedDude != null && SelectedDude.HitDude != null) {
			SelectedDude.HitDude.Sold.PlayerSelected = true;
			PlayerLook = SelectedDude.HitPoint;
		}
		//trigger crowd response
		if (playsound) {
			ctimer += Time.deltaTime;
			if (ctimer > 1f) {
				CSound.clip = CrowdResponse;
				CSound.Play();
				ctimer = 0f;
				playsound = false;
			}
		}
		if (lastp != Posses) {
			lastp = Posses;
			if (Posses) {
				int ry = (int)(ThreadedMovement.Units.Count*UnityEngine.Random.value);
				if (SelectedDude.HitDude != null) {
					// Projectile.Dude is given the same soldier. Its leader, goal, guard, follow,
					// attack and goto state are cleared so it no longer carries out AI orders
					// while the player drives it.
					Dude = SelectedDude.HitDude;
					Projectile.Dude = SelectedDude.HitDude;
					if (FPSActivation.FpsModeActive){
						Dude.IsFps = true;
					}
					Rallyold = true;
					Dude.Sold.Leader = null;
					Dude.Sold.GoalLocation = new Vector3 (0, 0, 0);
					Dude.Sold.GuardLocation = false;
					Dude.Sold.FollowLeader = false;
					Dude.Sold.ForceAttack = false;
					Dude.Sold.GotoLocation = false;
				}
				// The free cameras are switched off and Cam is parented to UnitCam, so it follows
				// the anchor placed each frame below.
				mousecam.enabled = false;
				fly.enabled = false;
				Cam.position = UnitCam.position;
				UnitCam.rotation = Cam.rotation;
				Cam.parent = UnitCam;
				HPUI.gameObject.SetActive (true);
				// In third person the camera backs off 1.3 times the character's height and looks
				// at a point 0.8 times the height above the anchor; for a height of 2 that is 2.6
				// back and 1.6 up. In FPS mode it moves back only 0.01 and looks at the anchor.
				Vector3 rs = UnitCam.forward;
				if (!FPSActivation.FpsModeActive){
					// Uses Dude, which the switch above has just set.
					Cam.position -= rs*Dude.Sold.MyMaster.CharacterHeight*1.3f;
				} else {
					Cam.position -= rs*0.01f;
				}
				Vector3 tt = UnitCam.position;
				if (!FPSActivation.FpsModeActive){
					tt += UnitCam.up*(Dude.Sold.MyMaster.CharacterHeight*0.8f);
				} else {
					tt = UnitCam.position;
				}
				Cam.rotation = UnitCam.rotation;
				Cam.LookAt (tt);
			} else {
				// On release, followers' orders are dropped and the soldier stops taking input. An
				// airborne soldier keeps its InputDirection. The camera is then unparented and the
				// free cameras come back.
				CancelOrders ();
				if (Dude != null) {
					Dude.Sold.InputMove = false;
					if (Dude.Grounded) {
						Dude.Sold.InputDirection = new Vector3 (0, 0, 0);
					}
					Dude.IsPlayer = false;
				}
				Cam.parent = null;
				mousecam.enabled = true;
				fly.enabled = true;
				HPUI.gameObject.SetActive (false);
				if (OrderOptions.gameObject.activeInHierarchy){
					OrderOptions.gameObject.SetActive(false);
				}
				if (FPSActivation.FpsModeActive && Dude != null){
					Dude.IsFps = false;
				}
				Dude = null;
			}
		}
		if (Posses) {
			// V opens or closes the order menu and clears any highlight.
			if (Input.GetKeyUp (KeyCode.V)) {
				OrderOptions.gameObject.SetActive (!OrderOptions.gameObject.activeInHierarchy);
				for (int i = 0; i < Orders.Length; i += 1){
					Orders[i].color = Normal;
				}
			}
			if (OrderOptions.gameObject.activeInHierarchy) {
				// The range projector sits 500 units above the camera. The arrow sits 1 unit above
				// PlayerLook and is turned from the camera with its pitch zeroed.
				if (PlayerRangeProjector) {
					PlayerRangeProjector.SetActive (true);
					Vector3 plpp = Cam.transform.position;
					plpp.y += 500;
					PlayerRangeProjector.transform.position = plpp;
					ArrowLocator.SetActive (true);
					Vector3 plp = PlayerLook;
					plp.y += 1;
					ArrowLocator.transform.position = plp;
					ArrowLocator.transform.LookAt (Cam.position);
					Vector3 eu = ArrowLocator.transform.eulerAngles;
					eu.y -= 180;
					eu.z += 90;
					eu.x = 0;
					ArrowLocator.transform.eulerAngles = eu;
				}
				// Holding a number highlights its order; releasing it issues the order and toggles
				// the menu, which closes it since it is open.
				if (Input.GetKey (KeyCode.Alpha1)) {
					Orders[0].color=Selected;
				}
				if (Input.GetKey (KeyCode.Alpha2)) {
					Orders[1].color=Selected;
				}
				if (Input.GetKey (KeyCode.Alpha3)) {
					Orders[2].color=Selected;
				}
				if (Input.GetKey (KeyCode.Alpha4)) {
					Orders[3].color=Selected;
				}
				if (Input.GetKey (KeyCode.Alpha5)) {
					Orders[4].color=Selected;
				}
				if (Input.GetKey (KeyCode.Alpha6)) {
					Orders[5].color=Selected;
				}
				if (Input.GetKeyUp (KeyCode.Alpha1)) {
					OrderOptions.gameObject.SetActive (!OrderOptions.gameObject.activeInHierarchy);
					PlayerRally = true;
					playsound = true;
				}
				// The attack order is issued only when the selection is an enemy of the possessed
				// soldier. Each commanded soldier stops and drops its path.
				if (Input.GetKeyUp (KeyCode.Alpha2)) {
					OrderOptions.gameObject.SetActive (!OrderOptions.gameObject.activeInHierarchy);
					HoldGround = false;
					if (SelectedDude != null 
						&& SelectedDude.HitDude != null 
						&& SelectedDude.HitDude.Sold.Team != Dude.Sold.Team) {
						playsound = true;
						for (int i = 0; i < AiToCommand.Count; i += 1) {
							AiToCommand [i].Sold.FollowLeader = false;
							AiToCommand [i].Sold.GuardLocation = false;
							AiToCommand [i].Sold.Enemy = SelectedDude.HitDude.Sold;
							AiToCommand [i].Sold.ForceAttack = true;
							AiToCommand [i].Sold.stop = true;
							AiToCommand [i].Sold.Path.Clear();
						}
					}
				}
				// Sends every commanded soldier to guard the point the player is looking at.
				if (Input.GetKeyUp (KeyCode.Alpha3)) {
					OrderOptions.gameObject.SetActive (!OrderOptions.gameObject.activeInHierarchy);
					playsound = true;
					HoldGround = false;
					for (int i = 0; i < AiToCommand.Count; i += 1) {
						AiToCommand [i].Sold.FollowLeader = false;
						AiToCommand [i].Sold.GuardLocation = true;
						AiToCommand [i].Sold.GoalLocation = PlayerLook;
						AiToCommand [i].Sold.ForceAttack = false;
						AiToCommand [i].Sold.Path.Clear();
					}
				}
				// Orders 4 and 5 both make soldiers follow; order 4 sets HoldGround and keeps
				// their paths, while order 5 clears both.
				if (Input.GetKeyUp (KeyCode.Alpha4)) {
					OrderOptions.gameObject.SetActive (!OrderOptions.gameObject.activeInHierarchy);
					playsound = true;
					HoldGround = true;
					for (int i = 0; i < AiToCommand.Count; i += 1) {
						AiToCommand [i].Sold.GuardLocation = false;
						AiToCommand [i].Sold.FollowLeader = true;
						AiToCommand [i].Sold.ForceAttack = false;
					}
				}
				if (Input.GetKeyUp (KeyCode.Alpha5)) {
					OrderOptions.gameObject.SetActive (!OrderOptions.gameObject.activeInHierarchy);
					playsound = true;
					//um set this to false because of logic and functionality
					HoldGround = false;
					for (int i = 0; i < AiToCommand.Count; i += 1) {
						AiToCommand [i].Sold.GuardLocation = false;
						AiToCommand [i].Sold.FollowLeader = true;
						AiToCommand [i].Sold.ForceAttack = false;
						AiToCommand [i].Sold.Path.Clear();
					}
				}
				// Clears every order and empties the list, releasing all commanded soldiers.
				if (Input.GetKeyUp (KeyCode.Alpha6)) {
					HoldGround = false;
					OrderOptions.gameObject.SetActive (!OrderOptions.gameObject.activeInHierarchy);
					playsound = true;
					for (int i = 0; i < AiToCommand.Count; i += 1) {
						AiToCommand [i].Sold.Leader = null;
						AiToCommand [i].Sold.FollowLeader = false;
						AiToCommand [i].Sold.ForceAttack = false;
						AiToCommand [i].Sold.GuardLocation = false;
						AiToCommand [i].Sold.GoalLocation = zero;
						AiToCommand [i].Sold.GotoLocation = false;
					}
					AiToCommand.Clear ();
				}
			} else {
				if (PlayerRangeProjector){
					if (PlayerRangeProjector.activeInHierarchy){
						PlayerRangeProjector.SetActive(false);
					}
					if (ArrowLocator.activeInHierarchy){
						ArrowLocator.SetActive(false);
					}
				}
			}
			// A block holds PlayerBlock for 0.4 s, and a new block is not accepted until 1.0 s has
			// passed.
			if (!blocking) {
				if (Input.GetKeyDown(CustomControl.Block)){
					Dude.Sold.PlayerBlock = true;
					blocking = true;
					Debug.Log ("attemping block");
				}
			}
			if (blocking) {
				btimer += Time.deltaTime;
				if (btimer >= 0.4f) {
					Dude.Sold.PlayerBlock = false;
				}
				if (btimer >= 1.0f) {
					blocking = false;
					btimer = 0;
				}
			}
			// Attack starts only while PlayerMove is zero and FPS mode is off, and stops when the
			// key is released.
			if (Input.GetKey(CustomControl.Attack) && PlayerMove == zero && !FPSActivation.FpsModeActive) {
				PlayerAttack = true;
			}
			if (Input.GetKeyUp(CustomControl.Attack)) {
				PlayerAttack = false;
			}
			// The camera anchor sits at 0.3 of the character's height and 1.1 widths to the left
			// in third person; in FPS it sits at 0.9 of the height. For a height of 2 that is 0.6
			// or 1.8.
			Vector3 pos = Dude.Position;
			if (!FPSActivation.FpsModeActive){
				pos.y += Dude.Sold.MyMaster.CharacterHeight*0.3f;
			}else{
				pos.y += Dude.Sold.MyMaster.CharacterHeight*0.9f;
			}
			Vector3 right = UnitCam.right;
			right.y = 0;
			right = right.normalized;
			if (!FPSActivation.FpsModeActive){
				pos -= (right*(Dude.Sold.MyMaster.TrueWidth*1.1f));
			}
			UnitCam.position = pos;
			if (Dude.Grounded) {
				// The input is taken only while grounded. PlayerInput is computed at the end of
				// Update, so the soldier receives the previous frame's value.
				Dude.Sold.InputDirection = PlayerInput;
			}
			Dude.IsPlayer = true;
			Dude.Sold.InputMove = true;
			//update health
			bar.fillAmount = ((float)Dude.Sold.HP / (float)Dude.Sold.MyMaster.UnitHealth);
			Txt.text = Dude.Sold.MyMaster.DisplayedName + ":  " + Mathf.Max(0,Dude.Sold.HP) + " / " + Dude.Sold.MyMaster.UnitHealth;
			if (Dude.Sold.HP > 0) {
				Dude.Position += PlayerMove * Time.deltaTime;
			}
		}
		// Forward or backward sets the direction (backward wins if both are held), and strafes are
		// added. The direction is flattened and scaled to 0.54, or 1.2 with Shift. Left and right
		// together cancel out to zero.
		if (Input.GetKey (CustomControl.MoveForward) || 
			Input.GetKey (CustomControl.MoveRight) || 
			Input.GetKey (CustomControl.MoveLeft) || 
			Input.GetKey (CustomControl.MoveBackWard)) {
			Vector3 rc = new Vector3 (0, 0, 0);
			if (Input.GetKey (CustomControl.MoveForward)) {
				rc = Cam.forward;
			}
			if (Input.GetKey (CustomControl.MoveBackWard)) {
				rc = -Cam.forward;
			}
			if (Input.GetKey (CustomControl.MoveLeft)) {
				rc += -Cam.right;
			}
			if (Input.GetKey (CustomControl.MoveRight)) {
				rc += Cam.right;
			}
			rc.y = 0;
			float speed = 0.54f;
			if (Input.GetKey (KeyCode.LeftShift)) {
				speed = 1.2f;
			}
			PlayerInput = rc.normalized * speed;
		} else {
			PlayerInput = new Vector3 (0, 0, 0);
		}
	}
	/// <summary>
	/// Only soldiers that are following have their orders reset, but the whole list is cleared.
	/// </summary>
	void CancelOrders(){
		for (int i = 0; i < AiToCommand.Count; i += 1) {
			if (AiToCommand [i].Sold.FollowLeader) {
				AiToCommand [i].Sold.Leader = null;
				AiToCommand [i].Sold.GoalLocation = new Vector3 (0, 0, 0);
				AiToCommand [i].Sold.GuardLocation = false;
				AiToCommand [i].Sold.FollowLeader = false;
				AiToCommand [i].Sold.ForceAttack = false;
				AiToCommand [i].Sold.GotoLocation = false;
			}//end if
		}//end for
		AiToCommand.Clear();
	}//end fnc CancelOrders
	/// <summary>
	/// Static fields outlive this component, so they are reset here so no later scene inherits a
	/// possessed soldier.
	/// </summary>
	void OnDestroy(){
		Posses = false;
		Dude = null;
	}
	/// <summary>
	/// Static copy of MaxAi, refreshed each Update.
	/// </summary>
	public static int maxai = 100;
}
