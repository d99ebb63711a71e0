/*
 * Runs an automatic camera that cuts between randomly generated shots aimed at battle units. Start
 * builds 50 random CamShot entries. Update handles the toggle key and the start-press gate, and
 * when the shot timer runs out it calls StartShot, which uses FindFocus to choose a unit and then
 * places the camera. MoveCam moves and aims the camera every frame. The static AutoActive flag,
 * InGameMenu state and ExtendedFlycam.AutoMode are shared with other scripts, and the mouse
 * controller ms is disabled while auto mode runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoCinematic : MonoBehaviour {
	public static bool AutoActive;
	public bool IsActive;
	
	bool lastac;
	public MousetimeC ms;
	public ExtendedFlycam FC;
	public float MaxSpeed=40;
	public float MinShotTime=1;
	public float MaxShotTime=10;
	public GameObject PressAny;
	
	float timer;
	bool ready;
	bool lookarmy;
	
	[System.Serializable]
	public class CamShot{
		public Vector3 Direction;
		public float Speed;
		public float GroundHeightStart;
		public bool TargetFocus;
		public bool EnemyFocus;
		public float ShotTime;
	}
	
	public List<CamShot> Shots;
	public int CurrentShot;

	// Use this for initialization
	
	void Start () {

		if (Languages.SelectedLanguage==(int)LanguageSelect.Chinese){
			PressAny.gameObject.GetComponent<UnityEngine.UI.Text>().text="按任意键开始游戏";
		}
		
		
		closestUnit=-1;
		
		lastteamfocus=-1;
		ms=(MousetimeC)GetComponent("MousetimeC");
		ExtendedFlycam.AutoMode=true;
		for (int i=0;i<50;i++){
			GenerateShot();
		}
		AutoActive=true;
		// Set opposite to AutoActive so the first Update outside a menu sees a change and applies
		// auto mode to the fly camera and the mouse controller.
		lastac=!AutoActive;
	}
	
	
	//Find focus
	public CharacterRenderer.CharacterTransform CharacterFocus;
	public CharacterRenderer.CharacterTransform EnemyFocus;
	public Vector3 LocationFocus;
	public float DudeHeight;
	
	int lastteamfocus;
	bool lastranged;
	
	void Update(){
		heat+=Time.deltaTime;
		Shader.SetGlobalFloat("flow",heat*0.25f);
		
		IsActive=AutoActive;
		
		var Pactive=false;
		
		// Resetting the timer cuts to a new shot at once, and Pactive keeps this key from also
		// counting as the start press below.
		if (Input.GetKeyUp(CustomControl.AutoCin) && !FPSActivation.FpsModeActive){
			AutoActive=!AutoActive;
			timer=0;
			InGameMenu.Cinimatic=AutoActive;
			Pactive=true;
		}
		
		if (InGameMenu.Cinimatic) { }
		else AutoActive=false;
		
		// Until the start press, auto mode is forced on every frame, which overrides both the
		// toggle and the menu check above.
		if (!ready){
			ExtendedFlycam.AutoMode=true;
			AutoActive=true;
		}
		
		if (InGameMenu.Ready){
			if (PressAny && !ready && !PressAny.activeInHierarchy && AutoActive){
				PressAny.SetActive(true);
			}
			
			
			
			if ((Input.anyKey && !ready && !Input.GetKey(CustomControl.StartBattle) && !Pactive) || FPSActivation.FpsModeActive){
				ready=true;
				if (PressAny)
					PressAny.SetActive(false);
			}
		}
		
		if (lastac!=AutoActive && !InGameMenu.inmenu){
			lastac=AutoActive;
			ExtendedFlycam.AutoMode=AutoActive;
			ms.enabled=!AutoActive;
		}
		
		if (AutoActive){
			timer-=Time.deltaTime;
			if (Input.GetKeyUp(KeyCode.Mouse0)){
				timer=0;
			}
			
			if (lookarmy!=InGameMenu.Ready){
				lookarmy=InGameMenu.Ready;
				timer=0;
			}
			
			var dommeter=10;
			
			if (dommeter<=0 && !InGameMenu.Ready){
				nulltimer+=Time.deltaTime;
				if (nulltimer>1.4f && !Shots[CurrentShot].TargetFocus){
					Debug.Log("Not interesting.. ");
					timer=0;
				}
			}
			else nulltimer=0;
			
			// When a shot ends, up to 5000 random units are sampled for the smallest edst not on
			// the last focused team; closestUnit keeps that unit's index.
			if (timer<=0){
				var closest=2000f;
				
				if (!attack){
				for (int i=0;i<Mathf.Min(5000,ThreadedMovement.Units.Count);i++){
					var unitIndex=Random.Range(0,ThreadedMovement.Units.Count);
					if (ThreadedMovement.Units[unitIndex].edst<closest && ThreadedMovement.Units[unitIndex].Team!=lastteamfocus){
						closest=ThreadedMovement.Units[unitIndex].edst;
						closestUnit=unitIndex;
					}
				}
				}
				
				Debug.Log ("Closest: "+closest);
				
				StartShot();
				// StartShot has already advanced CurrentShot, so this duration and the motion
				// MoveCam applies both come from the shot at the new index.
				timer=Shots[CurrentShot].ShotTime;
			}
			
			// Before the battle is ready, a shot with no speed keeps timer at zero, so the next
			// frame cuts again.
			if (!InGameMenu.Ready && Shots[CurrentShot].Speed<=0){
				timer=0;
			}
			
			MoveCam();
		}
	}
	
	int closestUnit;
	
	void StartShot(){
		FindFocus();
		
		Vector3 StartLoc=LocationFocus;
		
		// Before the battle is ready, x and z become a random point offset from the grid centre:
		// with gs 100, each lands 20 to 60 past it.
		if (!InGameMenu.Ready){
			StartLoc.x=UnitGrid.GridCenter.x+UnitGrid.gs*0.2f;
			StartLoc.z=UnitGrid.GridCenter.z+UnitGrid.gs*0.2f;
			StartLoc.x+=Random.value*(UnitGrid.gs*0.4f);
			StartLoc.z+=Random.value*(UnitGrid.gs*0.4f);
		}
		
		Vector3 start=new Vector3 (-1+Random.value*2,-1+Random.value*2,-1+Random.value*2);
		start=start.normalized;
		StartLoc+=(start*(Shots[CurrentShot].Speed+Shots[CurrentShot].GroundHeightStart+DudeHeight));
		var grp=UnitGrid.GetGridPosition(StartLoc);
		StartLoc.y=UnitGrid.TheGrid[grp].GroundHeight+UnitGrid.TheGrid[grp].GroundBoost+Shots[CurrentShot].GroundHeightStart+DudeHeight;
		if (!InGameMenu.Ready){
			StartLoc.y+=5;
		}
		
		transform.position=StartLoc;
		transform.LookAt(LocationFocus);
		
		if (!InGameMenu.Ready){
			var eul=transform.eulerAngles;
			eul.x=0;
			transform.eulerAngles=eul;
		}
		
		// Wrapping at Count-1 means the last index is never reached: with 50 shots the cycle runs
		// 0 to 48.
		CurrentShot++;
		if (CurrentShot>=Shots.Count-1){
			CurrentShot=0;
		}
	}

	float nulltimer;
	bool attack;

	/// <summary>
	/// Samples random units and scores each one. A unit gets -1 when both it and the last focus are
	/// ranged. If it is alive it gets +1, another +1 for attacking during a fight (or, in the 24%
	/// shuffle case, for playing its run animation) or for not being surrounded outside a fight,
	/// and +1 for a team other than the last focus. Only a strictly higher score replaces the
	/// focus, and sampling stops at 3, such as a living melee attacker from another team.
	/// </summary>
	void FindFocus(){
		var localfocus=false;
		CharacterFocus=null;
		EnemyFocus=null;
		float lastbest=-1;
		float closestdst=9999;
		int lastj=0;
		bool shuffleanims=false;
		
		if (Random.value>0.76f)
			shuffleanims=true;
		
		attack=CrowdSounds.UnitsFighting>0;
		
		for (int j=0;j<ThreadedMovement.Units.Count;j++){
			
			if (lastbest<3){
				var unitIndex=Random.Range(0,ThreadedMovement.Units.Count);
			
			
			
			float DudeRelevance=0;
			
			if (ThreadedMovement.Units[unitIndex].MyMaster.Ranged && lastranged==ThreadedMovement.Units[unitIndex].MyMaster.Ranged){
				DudeRelevance=-1;
			}
			
			if (ThreadedMovement.Units[unitIndex].HP>0){
				DudeRelevance++;
				
				if (attack){
					if (!shuffleanims){
					if (ThreadedMovement.Units[unitIndex].Attacking){
						
						DudeRelevance++;
					}
					}
					else{
						if (ThreadedMovement.Units[unitIndex].Trans.Animation==ThreadedMovement.Units[unitIndex].MyMaster.RunAnimId){
							DudeRelevance++;
						}
					}
				}
				else if (!ThreadedMovement.Units[unitIndex].Surrounded){
					DudeRelevance++;
				}
				
				if (ThreadedMovement.Units[unitIndex].Team!=lastteamfocus){
					DudeRelevance++;
				}
				
				if (DudeRelevance>lastbest){
					lastbest=DudeRelevance;
				CharacterFocus=ThreadedMovement.Units[unitIndex].Trans;
				
				localfocus=true;
				LocationFocus=CharacterFocus.Position;
				
				if (ThreadedMovement.Units[unitIndex].Enemy!=null && ThreadedMovement.Units[unitIndex].Attacking){
						EnemyFocus=ThreadedMovement.Units[unitIndex].Enemy.Trans;
					}
				
					LocationFocus.y+=CharacterFocus.Sold.MyMaster.CharacterHeight;
					DudeHeight=CharacterFocus.Sold.MyMaster.CharacterHeight;
				}
				}
				
				
			}
		}
		
		// Outside a fight, the unit from Update's closest-unit sampling overrides the scored pick;
		// closestUnit keeps its value across shots.
		if (!attack && closestUnit>=0){
			CharacterFocus=ThreadedMovement.Units[closestUnit].Trans;
			LocationFocus=CharacterFocus.Position;
			LocationFocus.y+=CharacterFocus.Sold.MyMaster.CharacterHeight;
			DudeHeight=CharacterFocus.Sold.MyMaster.CharacterHeight;
			Debug.Log ("picked closest enemy");
		}
		
		if (CharacterFocus==null){
			LocationFocus=transform.position;
			LocationFocus.y=UnitGrid.TheGrid[UnitGrid.GetGridPosition(LocationFocus)].GroundHeight;
		}
		else{
			// Recording these makes the next call favour a different team and avoid back-to-back
			// ranged focuses.
			lastranged=CharacterFocus.Sold.MyMaster.Ranged;
			lastteamfocus=CharacterFocus.Sold.Team;
		}
	}
	
	float heat;
	
	void MoveCam(){
		Vector3 MoveVector=transform.position;
		MoveVector+=Shots[CurrentShot].Direction*Shots[CurrentShot].Speed*Time.deltaTime;
		
		var gp=UnitGrid.TheGrid[UnitGrid.GetGridPosition(MoveVector)].GroundHeight+DudeHeight+0.75f;

		// The camera is lifted only when it is under ground plus character height plus 0.75, in
		// proportion to the gap. For example, 2 under with Speed 5 and a level direction rises at
		// 2*(2+1)=6 per second. Being more than 10 under ends the shot instead.
		if (MoveVector.y<gp-10){
			timer=0;
		}
		else{
			MoveVector.y+=Mathf.Max(0,(gp-MoveVector.y)*(Shots[CurrentShot].Speed*0.4f+1+Shots[CurrentShot].Speed*Mathf.Abs(Shots[CurrentShot].Direction.y))*Time.deltaTime);
		}

		transform.position=MoveVector;

		if (Shots[CurrentShot].TargetFocus && InGameMenu.Ready){
			if (CharacterFocus!=null){
				if (Shots[CurrentShot].EnemyFocus && EnemyFocus!=null){
					LocationFocus=EnemyFocus.Position;
					LocationFocus.y+=EnemyFocus.Sold.MyMaster.CharacterHeight;
				}
				else{
					LocationFocus=CharacterFocus.Position;
					LocationFocus.y+=CharacterFocus.Sold.MyMaster.CharacterHeight;
				}
			}
			transform.rotation=Quaternion.Slerp(transform.rotation,Quaternion.LookRotation((LocationFocus-transform.position).normalized),1*Time.deltaTime);
			
		}
	}
	
	
	/// <summary>
	/// Appends one random shot. Its x and z direction lie in -1 to 1 and are not normalized, and
	/// half the time it gets a vertical part from -0.5 to 1. Duration is 3 to 9 s. In 60% of cases
	/// it starts up to 20 above ground, and in 60% it gets a speed below 4 plus 0.6 times that
	/// height; the rest stand still. Only shots starting below 9 may track the enemy.
	/// </summary>
	void GenerateShot(){
		CamShot shot=new CamShot();
		shot.Direction=new Vector3(-1+Random.value*2,0,-1+Random.value*2);
		if (Random.value>0.5f){
			shot.Direction.y=-0.5f+Random.value*1.5f;
		}
		if (Random.value>0)
			shot.TargetFocus=true;
		shot.ShotTime=3+Random.value*6;
		if (Random.value>0.4f){
			shot.GroundHeightStart=Random.value*20;
		}
		if (Random.value>0.4f){
			shot.Speed=Random.value*(4+shot.GroundHeightStart*0.6f);
		}
		if (Random.value>0.5f && shot.GroundHeightStart<9){
			shot.EnemyFocus=true;
		}
		Shots.Add(shot);
	}
}
