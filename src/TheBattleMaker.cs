/*
 * Builds a battle at scene start from the Armies list. For each army it instantiates the
 * ArmyPrefab of the UnitLibrary entry that Army.Unit indexes and configures its CompanyAI in
 * order: Modded character settings first, then CustomUnit values and multipliers on top, then
 * library HP. Each AI is registered with the SlowTime component on the object tagged "battle",
 * grouped into one TeamCounter per team id. The camera is placed above the first army using the
 * ground height from UnitGrid.
 */
using UnityEngine;
using System.Collections.Generic;

public class TheBattleMaker : MonoBehaviour {

	public List<Army> Armies;
	public bool GenerateArmyPositions = true;
	public float StartDistance = 20;
	public List<BattleUnit> UnitLibrary;
	public List<UnitCategory> CategoryLibrary;

	// Use this for initialization
	void Start () {
		// Time.timeScale is global, so the battle starts at normal speed.
		Time.timeScale = 1;
		if (GenerateArmyPositions) {
			float degrees = 360f / Armies.Count;

		
			for (int i = 0; i < Armies.Count; i++) {
				
		
				}

		}
	
		if (Cam == null) {
			Cam = Camera.main.transform;
		}
		// Requires at least one army; the camera sits 6 units above the ground height of that
		// army's grid cell.
		Vector3 camPos = Armies [0].Position;
		int gridpos = UnitGrid.GetGridPosition (camPos);
		camPos.y += UnitGrid.TheGrid [gridpos].GroundHeight + 6;
		Cam.position = camPos;

		GameObject g = GameObject.FindGameObjectWithTag("battle");
	SlowTime stime = (SlowTime)g.GetComponent("SlowTime");
		List<string> TeamNames = new List<string>();
		int myage = -1;

		// The list is replaced, so SlowTime counts only the armies built here.
		stime.Teams = new List<SlowTime.TeamCounter>();

		for (int i = 0; i < Armies.Count; i++) {
		
		GameObject armyObject =  Instantiate (UnitLibrary[Armies[i].Unit].ArmyPrefab, Armies[i].Position, transform.rotation);
			armyObject.transform.eulerAngles = -Armies[i].Rotation;
		CompanyAI ai = (CompanyAI)armyObject.GetComponent("CompanyAI");

			if (Armies [i].Modded) {
				// A Voices value of 0 means no voices; otherwise it is shifted to an index, so 3
				// selects soundRef[2].
				int voices = (int)Armies [i].Modded.soundSettings.Voices;
				if (voices==0) {
					ai.ChargingSounds =new AudioClip[0];
					ai.DeathSounds = new AudioClip[0];
					ai.InBattle = new AudioClip[0];
				} else {
					voices -= 1;
					ai.ChargingSounds = Importing.soundRef[voices].ChargingSounds;
					ai.DeathSounds = Importing.soundRef[voices].DeathSounds;
					ai.InBattle = Importing.soundRef[voices].InBattle;
				}
				if (Armies [i].Modded.UnitStats.Ranged) {
					ai.Ranged = true;
					// Values 0 to 4 each choose a fire sound and tag, with 1 and 2 using
					// projectileList entries 2 and 1; other values leave both unchanged.
					int projectile = (int)Armies [i].Modded.UnitStats.RangedSettings.RangedProjectile;

					if (projectile == 0) {
						ai.FireSound = UnitCustomize.projectileList [0].gunfire;
						ai.ProjectileTag = "Arrows";
					}
					if (projectile == 1) {
						ai.FireSound = UnitCustomize.projectileList [2].gunfire;
						ai.ProjectileTag = "rocks";
					}
					if (projectile == 2) {
						ai.FireSound = UnitCustomize.projectileList [1].gunfire;
						ai.ProjectileTag = "bullet";
					}
					if (projectile == 3) {
						ai.FireSound = UnitCustomize.projectileList [3].gunfire;
						ai.ProjectileTag = "lasersmall";
					}
					if (projectile == 4) {
						ai.FireSound = UnitCustomize.projectileList [4].gunfire;
						ai.ProjectileTag = "laser";
					}
					// Height 1.8 gives a start height of about 1.16.
					ai.ProjectileStartHeight = Armies [i].Modded.CharacterHeight / 1.55f;
				}
				ai.CharacterName = Armies [i].Modded.UnitName;
				ai.DisplayedName = Armies [i].Modded.UnitName;

				if (Armies [i].Modded.CharacterAnimator) {
					ai.CharacterPrefab = Armies [i].Modded.CharacterAnimator.gameObject;
				} else {
					ai.CharacterPrefab = Armies [i].Modded.CharacterAnimationLegacy.gameObject;
				}
				ai.CharacterHeight = Armies [i].Modded.CharacterHeight;
				ai.TrueWidth = Armies [i].Modded.CharacterWidth;
				ai.UnitMoveSpeed = Armies [i].Modded.UnitStats.MaxMoveSpeed;
				ai.SquadWalkSpeed = Armies [i].Modded.UnitStats.MaxMoveSpeed;
				ai.UnitHealth = Armies [i].Modded.UnitStats.Health;
				ai.UnitDamage = Armies [i].Modded.UnitStats.Damage;
				ai.UnitAttackRange = Armies [i].Modded.UnitStats.AttackRange;
				ai.FourLegs = Armies [i].Modded.UnitStats.FourLegs;
				// Example: height 1.8 and width 0.6 give spdMult 1.9/2.4, about 0.79; MaxMoveSpeed
				// 7.2 gives walkMult 2, so both animation speeds scale by about 1.58.
				float spdMult = 1.9f / (Armies [i].Modded.CharacterHeight + Armies [i].Modded.CharacterWidth);

				float walkMult = Armies [i].Modded.UnitStats.MaxMoveSpeed/ 3.6f;

				ai.WalkAnimationSpeed *= spdMult * walkMult;
				ai.RunAnimationSpeed *= spdMult * walkMult;
				ai.Spacing = Armies [i].Modded.CharacterWidth * 2;
				ai.SpacingRanks =  Armies [i].Modded.CharacterWidth * 2.5f;
				// Width divided by 1.25, truncated and clamped to 1 through 3: width 2.6 gives 2,
				// width 0.6 gives 1.
				ai.GridSpaces = Mathf.Max (1, Mathf.Min (3, (int)(Armies [i].Modded.CharacterWidth / 1.25f)));

				// Custom voices override the set chosen above; the in-battle clips also serve as
				// charging sounds, and a null array becomes an empty one.
				if (Armies [i].Modded.soundSettings.EnableCustomVoices) {
					if (Armies [i].Modded.soundSettings.CustomInBattleVoices != null) {
						ai.InBattle = Armies [i].Modded.soundSettings.CustomInBattleVoices;
						ai.ChargingSounds = Armies [i].Modded.soundSettings.CustomInBattleVoices;
					} else {
						ai.ChargingSounds = new AudioClip[0];
						ai.InBattle = new AudioClip[0];
					}
					if (Armies [i].Modded.soundSettings.CustomDeathVoices != null) {
						ai.DeathSounds = Armies [i].Modded.soundSettings.CustomDeathVoices;
					} else {
						ai.DeathSounds =  new AudioClip[0];
					}
				}
				ai.BlockChance = Armies [i].Modded.UnitStats.MeleeBlockChance;
				ai.RaiseDead = Armies [i].Modded.UnitStats.Abilities.Infect;
				ai.HitForce = Armies [i].Modded.UnitStats.HitForce;
				ai.IsChuck =  Armies [i].Modded.UnitStats.Abilities.ChuckMode;
				// Attack time 1 and break time 0.5 give an attack speed of 1 and a slowest speed
				// of about 0.67.
				ai.AttackAnimationSpeed = 1/ Armies [i].Modded.UnitStats.AttackSpeedTime;
				ai.SlowestAttackAnim = 1 / (Armies [i].Modded.UnitStats.AttackSpeedTime + Armies [i].Modded.UnitStats.AttackBreakTime);
				if (Armies [i].Modded.UnitStats.Abilities.SplashDamage) {
					ai.SplashDamage = Armies [i].Modded.UnitStats.Damage;
					ai.SplashRange = 1.5f;
				}

			

				int animdefid = 0;
				if (!Armies [i].Modded.AnimationSettings.UseCustomAnimations) {
					// A preset animation set indexes Importing.AnimationLibraryStat for every
					// animation id.
					animdefid = (int)Armies [i].Modded.AnimationSettings.AnimationSet;
					ai.WalkAnimId = Importing.AnimationLibraryStat [animdefid].Walkid;
					ai.RunAnimId = Importing.AnimationLibraryStat [animdefid].Runid;
					ai.AttackAnimsId = Importing.AnimationLibraryStat [animdefid].Attacksid;
					ai.DeathAnimId = Importing.AnimationLibraryStat [animdefid].Deathid;
					ai.FallAnimId = Importing.AnimationLibraryStat [animdefid].Fallid;
					ai.BlockAnimId = Importing.AnimationLibraryStat [animdefid].Block;
					ai.CheerAnim = 0;

				} else {
					// Custom ids are laid out as walk 1, run 2, attacks from 3, then an optional
					// block, then death. With attacks 2 and 3 and block enabled: attacks 3, 4, 5,
					// block 6, death 7; without block its id is 0.
					ai.WalkAnimId = 1;
					ai.RunAnimId = 2;
					int TotalAttackAnims = 1;
					if (Armies [i].Modded.AnimationSettings.CustomAnimationSettings.Attack2Optional) {
						TotalAttackAnims++;
					}
					if (Armies [i].Modded.AnimationSettings.CustomAnimationSettings.Attack3Optional) {
						TotalAttackAnims++;
					}
					if (Armies [i].Modded.AnimationSettings.CustomAnimationSettings.Attack4Optional) {
						TotalAttackAnims++;
					}
					ai.AttackAnimsId = new int[TotalAttackAnims];
					for (int p = 0; p < TotalAttackAnims; p++) {
						ai.AttackAnimsId[p] = p+3;
					}
					int count = TotalAttackAnims + 3;
					if (Armies [i].Modded.AnimationSettings.CustomAnimationSettings.BlockOptional) {
						ai.BlockAnimId = count;
						count++;
					} else {
						ai.BlockAnimId = 0;
					}
					ai.DeathAnimId = count;
					ai.CheerAnim = 0;
					
			}
				
				
			}

			ai.Amount =   Armies [i].Amount;

			armyObject.transform.position = Armies [i].Position - (armyObject.transform.right * ((Mathf.Sqrt (Armies [i].Amount) * ai.Spacing) / 4));
			armyObject.transform.position = Armies [i].Position;
			BattalionDebug BatDebug = (BattalionDebug)armyObject.GetComponent("BattalionDebug");
			// 100 units and a FrontRat of 0.5 give sqrt(100)*0.5 = 5 in the front row.
			ai.FrontRow = (int)(Mathf.Sqrt (Armies [i].Amount) * Armies [i].FrontRat);
			Debug.Log ("Map Front Row is " + ai.FrontRow);
			// Taken before the Custom multipliers, from the move speed set so far; used only when
			// the library entry has CustomSettings.
			float walkanimselect = UnitLibrary [Armies [i].Unit].RunSpeed/ ai.UnitMoveSpeed;
			if (Armies [i].Custom) {
				// HP and damage are replaced outright, while attack, move and run speeds are
				// scaled from the values already set.
				ai.UnitHealth = Armies [i].CustomUnit.Hp;
				ai.UnitDamage = Armies [i].CustomUnit.Damage;
				ai.AttackAnimationSpeed = ai.AttackAnimationSpeed * Armies [i].CustomUnit.AttackMult;
				ai.UnitMoveSpeed =ai.UnitMoveSpeed * Armies [i].CustomUnit.MoveMult;
				ai.SquadWalkSpeed = ai.SquadWalkSpeed * Armies [i].CustomUnit.MoveMult;
				ai.RunAnimationSpeed =  ai.RunAnimationSpeed * Armies [i].CustomUnit.MoveMult;
				ai.Accuracy = Armies [i].CustomUnit.Accuracy;
				ai.BlockChance = Armies [i].CustomUnit.BlockChance;
				ai.BlockChance = Armies [i].CustomUnit.BlockChance;
				ai.FireSound = Armies [i].CustomUnit.gunfire;
				if (Armies [i].CustomUnit.AttackRange > 0) {
					ai.UnitAttackRange = Armies [i].CustomUnit.AttackRange;
				}
				if (Armies [i].CustomUnit.AttackRange > 0) {
					ai.UnitAttackRange = Armies [i].CustomUnit.AttackRange;
				}
				// A projectile is assigned only with a non-negative ProjId and a non-empty name;
				// an already ranged unit keeps its start height, otherwise it is 0.75 of its
				// height.
				if (Armies [i].CustomUnit.ProjId >= 0) {
					if (Armies [i].CustomUnit.Projectile != null) {
						if (Armies [i].CustomUnit.Projectile != string.Empty) {


							if (!ai.Ranged) {
								ai.ProjectileStartHeight = ai.CharacterHeight * 0.75f;
							} 
								ai.Ranged = true;
								ai.ProjectileTag = Armies [i].CustomUnit.Projectile;
							

						}
					}
				}

				// Example: attack speed 1 scaled by AttackMult 1.2 gives 1.2, above a slowest of
				// 0.67, so the slowest becomes 1.2.
				if (ai.AttackAnimationSpeed> ai.SlowestAttackAnim) {
					ai.SlowestAttackAnim = ai.AttackAnimationSpeed;
				} else {
				ai.SlowestAttackAnim = ai.SlowestAttackAnim  * Armies [i].CustomUnit.AttackMult;
				}

			}
			ai.HoldPosition = Armies[i].HoldPosition;

			if (UnitLibrary [Armies [i].Unit].CustomSettings) {
				ai.RunAnimationSpeed *= walkanimselect;
				ai.WalkAnimationSpeed *= walkanimselect;

			}

		ai.Team = Armies[i].Team;
			// The library HP overrides both Modded and Custom health.
			if(UnitLibrary[Armies[i].Unit].CustomSettings){
				ai.UnitHealth = UnitLibrary[Armies[i].Unit].HP;
			}
		ai.enabled = true;


			int teamIndex = -1;
		// Scans for a counter with this team id; a new team gets a 1-based label, so team 0 with
		// army "Knight" is "Team: 1 (Knights)".
		for (int c = 0; c < stime.Teams.Count; c++) {

				if (stime.Teams [c].TeamId == ai.Team) {
					teamIndex = c;
				}
		}

		if (teamIndex != -1) {
			stime.Teams [teamIndex].AI.Add (ai);
		} else{
			SlowTime.TeamCounter UnitCounter = new SlowTime.TeamCounter();
				UnitCounter.TeamId = ai.Team;
				UnitCounter.TeamName = "Team: " + (ai.Team + 1) + " (" + Armies [i].ArmyName + "s)";
			
				// Selected language 1 swaps in an alternate label with the same team number and
				// army name.
				if (Languages.SelectedLanguage == 1) {
					UnitCounter.TeamName = "组队：" + (ai.Team + 1) + " (" + Armies [i].ArmyName + "s)";
				}
				UnitCounter.AI = new List<CompanyAI> ();

				UnitCounter.AI.Add (ai);

				stime.Teams.Add (UnitCounter);

		}

		}


	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Unit indexes UnitLibrary, Team is the 0-based team id, and FrontRat scales the square root
	/// of Amount into the front row size.
	/// </summary>
	[System.Serializable]
	public class Army{
		public string ArmyName;
		public int Unit;
		public int Amount;
		public float FrontRat;
		public int Team;
		public bool HoldPosition;
		public Vector3 Position;
		public Vector3 Rotation;
		public Transform at;
		public int TeamColor;
		public bool Custom;
		public UnitCustomize.CustomUnit CustomUnit;
		public CharacterSetup Modded;
	}

	[System.Serializable]
	public class BattleUnit{
		public bool CustomSettings;
		public string UnitName;
		public GameObject CharacterPrefab;
		public GameObject ArmyPrefab;
		public int HP;
		public int Unitdamage;
		public float AttackSpeed;
		public float RunSpeed;
		public float Acceleration;
	}

	[System.Serializable]
	public class UnitCategory{
		public string CategoryName;
		public List<int> Units;
		public int StartingAmount;
	}

	public Transform Cam;
	public static CharacterRenderer[] crs;
	public List<GameObject> PrefabsUsed;
}
