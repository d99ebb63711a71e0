/*
 * Drives the units in the shared static Units list through seven repeating jobs: occupancy and
 * steering, body hiding plus moving the first share of units, ramming and path following, grid
 * path search, senses and targeting, moving the remaining units, and line-of-sight checks. Update
 * starts a job through its MagicThread class only when that job's static finished flag is true,
 * and each job sets its flag back as it ends; a RestartThread flag on the thread class forces it.
 * Jobs share unit fields, UnitGrid.TheGrid cells and per-job step times copied on the main thread.
 * HalfUnits splits units between paired loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UniExtensions;
using UniExtensions.Async;
using System;
using System.IO;


public class ThreadedMovement : MonoBehaviour 
{
	/// <summary>
	/// Every job walks this list by index. Awake replaces it with an empty list and OnDestroy
	/// clears it; nothing in this class adds to it.
	/// </summary>
	public static List<SpriteManager.Soldier> Units;
	public Transform Cam;
	int pfcounter;
	public int PathFrameSave=10;
	/// <summary>
	/// Awake overwrites the inspector values of MaxPathFinders, MaxPathDraw and MaxPathRange with
	/// 200, 200 and 3000.
	/// </summary>
	public int MaxPathFinders=100;
	public int MaxPathDraw=20;
	public bool DebugShowPaths;
	int lastpth;
	int pc;
	int lastpc;
	int CurrentPaths;
	/// <summary>
	/// Bounds PathFind twice: the number of flood rings and the number of walk-back steps.
	/// </summary>
	public int MaxPathRange;
	/// <summary>
	/// Frontier buffers of PathFind. AStarNext collects the cells added in one ring, then is copied
	/// into AStar to be expanded in the next. Both hold 2000 cells, so one ring's frontier, portal
	/// partners included, has to fit in that.
	/// </summary>
	int[] AStar;
	int[] AStarNext;
	int AStarCounter=0;
	List<int> AStarTracker;
	/// <summary>
	/// One flag per job. True means Update may launch it again. The flags are static, so Update and
	/// the running jobs read the same values.
	/// </summary>
	static bool MoveThreadFinished;
	static bool MoveThreadFinished2;
	static bool MoveThreadFinished3;
	static bool MoveThreadFinished4;
	static bool MoveThreadFinished5;
	static bool MoveThreadFinished7;
	static bool MoveThreadFinished8;
	System.Random rnd;
	System.Random rnds;
	/// <summary>
	/// Realtime at each job's previous launch. The gap to the next launch gives that job's
	/// ThreadFPS and its ThreadNtime value.
	/// </summary>
	float lasttime;
	float lasttime2;
	float lasttime3;
	float lasttime4;
	float lasttime5;
	float lasttime7;
	float lasttime8;
	/// <summary>
	/// Each job's step is copied at launch, so one pass uses a single value even while frames
	/// advance. Only delttime, used by MoveThread and its callees, is scaled by frametime;
	/// delttime2 to delttime8 are the raw deltaTime.
	/// </summary>
	float delttime;
	float delttime2;
	float delttime3;
	float delttime4;
	float delttime5;
	float delttime7;
	float delttime8;
	public int ThreadCalls1;
	public int ThreadCalls2;
	public int ThreadCalls3;
	public int ThreadCalls4;
	public int ThreadCalls5;
	public int ThreadCalls7;
	public int ThreadCalls8;
	/// <summary>
	/// These add up time and frame counts while a job is running. They are reset at relaunch or on
	/// a forced restart.
	/// </summary>
	float forcethread;
	float forcethreadcount;
	float forcethread2;
	float forcethread3;
	float forcethread4;
	float forcethread5;
	float forcethread7;
	float forcethread8;
	float forcethreadcount2;
	float forcethreadcount3;
	float forcethreadcount4;
	float forcethreadcount5;
	float forcethreadcount7;
	float forcethreadcount8;
	public static bool Threaded;
	/// <summary>
	/// At relaunch each value is overwritten with 1/(seconds since the last launch), e.g. 0.05 s
	/// gives 20. Only ThreadFPS and ThreadFPS2 also add deltaTime each frame while their job runs.
	/// </summary>
	public static float ThreadFPS;
	public static float ThreadFPS2;
	public static float ThreadFPS3;
	public static float ThreadFPS4;
	public static float ThreadFPS5;
	public static float ThreadFPS7;
	public static float ThreadFPS8;
	/// <summary>
	/// Real seconds between launches times timeScale. Threadtime sets the acceleration lerp in
	/// GetMoveDirection, and Thread5time counts down the damage timer in Senses.
	/// </summary>
	float Thread2time;
	float Thread3time;
	float Thread4time;
	float Thread5time;
	float Thread7time;
	float Thread8time;
	float Threadtime;
	/// <summary>
	/// Shared zero vector. GoalLocation, RotationDirection, InputDirection and CollisionPoint are
	/// compared against it to mean "none", so a real value of exactly (0,0,0) reads as unset.
	/// </summary>
	Vector3 zero;
	public Material mat;
	double SCounter;
	/// <summary>
	/// Scratch list and lock object of OccupyPosition and UnoccupyPosition. Senses, MoreTasks2,
	/// GetMoveDirection and PathFind each declare a local named gp that hides this field inside
	/// them.
	/// </summary>
	public List<UnitGrid.GridPoint> gp;
	/// <summary>
	/// Placeholder enemy placed far off. MoreTasks2 assigns it to units under direct input, so code
	/// that reads Enemy finds a target that is not null and is very distant.
	/// </summary>
	SpriteManager.Soldier Temp;
	float crctime;
	/// <summary>
	/// Prepares shared state before any job runs. All finished flags start true, so the first
	/// Update launches every job. InfinitePiles comes from the PlayerPrefs key "infpiles", where 1
	/// turns it on and any other value or a missing key turns it off.
	/// </summary>
	void Awake()
	{
		brnd=new System.Random();
		BombedDudes=new List<CharacterRenderer.CharacterTransform>();
		zero2=new Vector2(0,0);
		rnds=new System.Random();
		if(PlayerPrefs.GetInt("infpiles",0)==1)
		{
			InfinitePiles=true;
		}
		else
		{
			InfinitePiles=false;
		}
		MaxPathFinders=200;
		MaxPathDraw=200;
		MaxPathRange=3000;
		Temp=new SpriteManager.Soldier();
		Temp.Trans=new CharacterRenderer.CharacterTransform();
		Temp.Trans.Position=new Vector3(9999.0f,-9999.0f,9999.0f);
		gp=new List<UnitGrid.GridPoint>();
		lastpth=MaxPathFinders;
		AStarNext=new int[2000];
		AStar=new int[2000];
		for(int i=0; i<600; i++)
		{
			AStar[i]=1;
		}
		zero=new Vector3(0,0,0);
		Threaded=true;
		// Falls back to the main camera. Its position is passed to every job as cpos, but only
		// Senses reads it, for PlayerDistance.
		if(Cam==null)
		{
			Cam=Camera.main.transform;
		}
		rnd=new System.Random();
		Units=new List<SpriteManager.Soldier>();
		MoveThreadFinished=true;
		MoveThreadFinished2=true;
		MoveThreadFinished3=true;
		MoveThreadFinished4=true;
		MoveThreadFinished5=true;
		MoveThreadFinished7=true;
		MoveThreadFinished8=true;
	}
	public int TotalUnits;
	public bool NotThreaded;
	/// <summary>
	/// Runs each frame on the main thread in three stages: optional debug drawing of paths,
	/// bookkeeping and forced restarts for jobs still running, then a launch of each job whose flag
	/// is true. Time values a job needs are copied into fields just before its launch.
	/// </summary>
	void Update()
	{
		timesince+=Time.deltaTime;
		if(DebugShowPaths==true)
		{
			for(int i=0; i<Units.Count; i++)
			{
				if(Units[i].Path.Count>0)
				{
					// First green segment runs from the unit to Path[0], one unit above ground.
					// Grid Position is a Vector2 whose y is world z.
					Vector3 A=new Vector3(UnitGrid.TheGrid[Units[i].Path[0]].Position.x,UnitGrid.TheGrid[Units[i].Path[0]].GroundHeight+1,UnitGrid.TheGrid[Units[i].Path[0]].Position.y);
					Debug.DrawLine(Units[i].Trans.Position,A,Color.green);
					for(int j=0; j<Units[i].Path.Count; j++)
					{
						// Segments stop three short of the end. With 6 path cells, j runs 0..2 and
						// draws links 0-1, 1-2 and 2-3.
						if(j<(Units[i].Path.Count-3))
						{
							Vector3 start=new Vector3(UnitGrid.TheGrid[Units[i].Path[j]].Position.x,UnitGrid.TheGrid[Units[i].Path[j]].GroundHeight+1,UnitGrid.TheGrid[Units[i].Path[j]].Position.y);
							Vector3 end=new Vector3(UnitGrid.TheGrid[Units[i].Path[j+1]].Position.x,UnitGrid.TheGrid[Units[i].Path[j+1]].GroundHeight+1,UnitGrid.TheGrid[Units[i].Path[j+1]].Position.y);
							Debug.DrawLine(start,end,Color.green);
						}
					}
				}
			}
		}
		TotalUnits=Units.Count;
		// While a job is running, count its time and frames. If its thread class raised
		// RestartThread1, clear that flag and mark the job finished, so the launch block further
		// down starts a fresh pass in this same frame. Jobs 2 to 8 follow the same pattern.
		if(MoveThreadFinished==false)
		{
			ThreadFPS+=Time.deltaTime;
			forcethread+=Time.deltaTime;
			forcethreadcount+=1;
			if(MagicThread.RestartThread1==true)
			{
			MagicThread.RestartThread1=false;
			MoveThreadFinished=true;
			forcethread=0;
			forcethreadcount=0;
			Debug.Log("Thread forced");
				
			}
		}
		if(MoveThreadFinished2==false)
		{
			ThreadFPS2+=Time.deltaTime;
			forcethread2+=Time.deltaTime;
			forcethreadcount2+=1;
			if(MagicThread2.RestartThread2==true)
			{
			MagicThread2.RestartThread2=false;
			MoveThreadFinished2=true;
			forcethread2=0;
			forcethreadcount2=0;
			Debug.Log("Thread 2 forced");
			}
		}
		if(MoveThreadFinished3==false)
		{
			forcethread3+=Time.deltaTime;
			forcethreadcount3+=1;
			if(MagicThread3.RestartThread3==true)
			{
			MagicThread3.RestartThread3=false;
			MoveThreadFinished3=true;
			forcethread3=0;
			forcethreadcount3=0;
			Debug.Log("Thread 3 forced");
			}
		}
		if(MoveThreadFinished4==false)
		{
			forcethread4+=Time.deltaTime;
			forcethreadcount4+=1;
			if(MagicThread4.RestartThread4==true)
			{
			MagicThread4.RestartThread4=false;
			MoveThreadFinished4=true;
			forcethread4=0;
			forcethreadcount4=0;
			Debug.Log("Thread 4 forced");
			}
		}
		if(MoveThreadFinished5==false)
		{
			forcethread5+=Time.deltaTime;
			forcethreadcount5+=1;
			if(MagicThread5.RestartThread5==true)
			{
			MagicThread5.RestartThread5=false;
			MoveThreadFinished5=true;
			forcethread5=0;
			forcethreadcount5=0;
			Debug.Log("Thread 5 forced");
			}
		}
		if(MoveThreadFinished7==false)
		{
			forcethread7+=Time.deltaTime;
			forcethreadcount7+=1;
			if(MagicThread7.RestartThread7==true)
			{
			MagicThread7.RestartThread7=false;
			MoveThreadFinished7=true;
			forcethread7=0;
			forcethreadcount7=0;
			Debug.Log("Thread 7 forced");
			}
		}
		if(MoveThreadFinished8==false)
		{
			forcethread8+=Time.deltaTime;
			forcethreadcount8+=1;
			if(MagicThread8.RestartThread8==true)
			{
			MagicThread8.RestartThread8=false;
			MoveThreadFinished8=true;
			forcethread8=0;
			forcethreadcount8=0;
			Debug.Log("Thread 8 forced");
			}
		}
		if(Threaded==true)
		{
			if(MoveThreadFinished==true)
			{
				forcethread=0;
				forcethreadcount=0;
				// Frame rate of this job, e.g. 0.1 s since the last launch gives 10.
				ThreadFPS=1.0f/(Time.realtimeSinceStartup-lasttime);
				Threadtime=(Time.realtimeSinceStartup-lasttime)*Time.timeScale;
				// framemlt falls as this job slows. With Threadtime 0.1 and timeScale 1,
				// 1/(0.1·20)=0.5, then ×1.1 gives 0.55. At 0.05 s or faster it caps at 1. Dividing
				// by timeScale lets it pass 1 when timeScale is below 1.
				framemlt=Mathf.Min(1.0f,1.0f/((Threadtime*20.0f)));
				framemlt=Mathf.Min(1.0f,Mathf.Pow(framemlt,1)*1.1f);
				framemlt/=Time.timeScale;
				lasttime=Time.realtimeSinceStartup;
				// Twice framemlt, capped at 1. With framemlt 0.55 this gives 1, and with 0.275
				// (Threadtime 0.2) it gives 0.55. It scales delttime and the animation speeds in
				// ApplyMove.
				frametime=Mathf.Min(1,framemlt*2.0f);
				delttime=(Time.deltaTime*frametime);
				// Launch, then clear the flag at once, so later frames skip this block until the
				// job or a forced restart sets it again.
				MagicThread.Start(MoveThread(Cam.position),true);
				MoveThreadFinished=false;
			}
		}
		if(Threaded==true)
		{
			if(MoveThreadFinished2==true)
			{
				forcethread2=0;
				forcethreadcount2=0;
				ThreadFPS2=1.0f/(Time.realtimeSinceStartup-lasttime2);
				Thread2time=(Time.realtimeSinceStartup-lasttime2)*Time.timeScale;
				lasttime2=Time.realtimeSinceStartup;
				delttime2=Time.deltaTime;
				// ApplyMove adds to ClearPaths, so it restarts from 0 with each MoreTasks pass.
				ClearPaths=0;
				MagicThread2.Start(MoreTasks(Cam.position),true);
				MoveThreadFinished2=false;
			}
		}
		if(Threaded==true)
		{
			if(MoveThreadFinished3==true)
			{
				forcethread3=0;
				forcethreadcount3=0;
				ThreadFPS3=1.0f/(Time.realtimeSinceStartup-lasttime3);
				Thread3time=(Time.realtimeSinceStartup-lasttime3)*Time.timeScale;
				lasttime3=Time.realtimeSinceStartup;
				delttime3=Time.deltaTime;
				MagicThread3.Start(MoreTasks2(Cam.position),true);
				MoveThreadFinished3=false;
			}
		}
		if(Threaded==true)
		{
			if(MoveThreadFinished4==true)
			{
				forcethread4=0;
				forcethreadcount4=0;
				ThreadFPS4=1.0f/(Time.realtimeSinceStartup-lasttime4);
				Thread4time=(Time.realtimeSinceStartup-lasttime4)*Time.timeScale;
				lasttime4=Time.realtimeSinceStartup;
				delttime4=Time.deltaTime;
				ptime=Time.realtimeSinceStartup;
				MagicThread4.Start(ComputePaths(Cam.position),true);
				MoveThreadFinished4=false;
			}
		}
		if(Threaded==true)
		{
			if(MoveThreadFinished5==true)
			{
				forcethread5=0;
				forcethreadcount5=0;
				ThreadFPS5=1.0f/(Time.realtimeSinceStartup-lasttime5);
				Thread5time=(Time.realtimeSinceStartup-lasttime5)*Time.timeScale;
				lasttime5=Time.realtimeSinceStartup;
				delttime5=Time.deltaTime;
				MagicThread5.Start(Senses(Cam.position),true);
				MoveThreadFinished5=false;
			}
		}
		if(Threaded==true)
		{
			if(MoveThreadFinished7==true)
			{
				forcethread7=0;
				forcethreadcount7=0;
				ThreadFPS7=1.0f/(Time.realtimeSinceStartup-lasttime7);
				Thread7time=(Time.realtimeSinceStartup-lasttime7)*Time.timeScale;
				lasttime7=Time.realtimeSinceStartup;
				delttime7=Time.deltaTime;
				MagicThread7.Start(Move2(Cam.position),true);
				MoveThreadFinished7=false;
			}
		}
		if(Threaded==true)
		{
			if(MoveThreadFinished8==true)
			{
				forcethread8=0;
				forcethreadcount8=0;
				ThreadFPS8=1.0f/(Time.realtimeSinceStartup-lasttime8);
				Thread8time=(Time.realtimeSinceStartup-lasttime8)*Time.timeScale;
				lasttime8=Time.realtimeSinceStartup;
				delttime8=Time.deltaTime;
				MagicThread8.Start(RayVision(),true);
				MoveThreadFinished8=false;
			}
		}
		// Split index for the paired loops. For 100 units, (int)(100/1.8)=55: indices 0..54 get
		// steering in MoveThread and ApplyMove in MoreTasks, and 55..99 get them in MoreTasks2 and
		// Move2.
		HalfUnits=(int)(Units.Count/1.8f);
	}
	/// <summary>
	/// Per-unit upkeep and target choice. Each unit that is alive, flying or airborne gets camera
	/// distance, grounded timer, fall and zone damage, leader goal, rally recruiting, a cell update
	/// through CheckGridPoint, and then enemy sampling. Sampling tries one random unit of a random
	/// enemy group, then up to two grid cells: the unit's own cell and a random cell ahead. It ends
	/// by setting MoveThreadFinished5.
	/// </summary>
	IEnumerator Senses(Vector3 cpos)
	{
		// Holds the previous unit's master, so raycounter advances once per run of consecutive
		// units that share a master rather than once per unit. It wraps to 0 at MaxRays.
		CompanyAI last=null;
		// A local Random per pass keeps this loop from sharing a generator with the other jobs.
		System.Random rnd1=new System.Random();
		// When the first flag is on and the second is off, any unit whose HP is below its master's
		// UnitHealth turns the second flag on.
		if(CheckForFags.fag==true && DeathShockWave.Fags==false)
		{
			for(int i=0; i<Units.Count; i++)
			{
				if(Units[i].HP<Units[i].MyMaster.UnitHealth)
				{
					DeathShockWave.Fags=true;
				}
			}
		}
		for(int i=0; i<Units.Count; i++)
		{
			float distadd=Vector3.Distance(Units[i].Trans.Position,cpos);
			Units[i].Trans.PlayerDistance=distadd;
			// Same selection test as MoveThread, MoreTasks2, RayVision and the ApplyMove loops.
			// Dead units that are still falling or flying keep being simulated until they land.
			if(Units[i].HP>0 || Units[i].Flying==true || Units[i].Trans.Grounded==false)
				{
					if(Units[i].Trans.Grounded==false)
					{
					// Each pass adds 4×delttime while the unit is airborne, until the timer
					// reaches 4, and removes delttime while it is grounded. Three airborne passes
					// at delttime 0.02 give 0.24, which takes twelve grounded passes to drain. The
					// HoldPosition check in GetMoveDirection waits for it to reach 0 or below.
					if(Units[i].GroundedTimer<4)
						{
						Units[i].GroundedTimer+=(delttime*4);
						}
						
					}
					else
					{
					if(Units[i].GroundedTimer>0)
					{
					Units[i].GroundedTimer-=(delttime);
					}
					}
					// Fall damage stored by ApplyMove is applied, truncated to an int, once the
					// unit is grounded, then cleared.
					if(Units[i].FallDamage>0 && Units[i].Trans.Grounded==true)
					{
						Units[i].HP-=(int)(Units[i].FallDamage);
						Units[i].FallDamage=0;
						Units[i].BleedNow=true;
					}
					// Zone damage applies only while the unit is within 0.3 above GroundHeight.
					// The timer counts down by real time between launches and fires every 0.5 s.
					// If the cell's DamageZone exceeds HP (say 30 against 20), the unit gets
					// DeathOnLand instead of losing HP.
					if(UnitGrid.TheGrid[Units[i].Trans.GridPoint].DamageZone>0 && Units[i].GroundHeight>Units[i].Trans.Position.y-0.3f)
					{
						Units[i].damagetimer-=(Thread5time);
						if(Units[i].damagetimer<0)
						{
							if(UnitGrid.TheGrid[Units[i].Trans.GridPoint].DamageZone>Units[i].HP)
							{
								Units[i].Trans.DeathOnLand=true;
							}
							else
							{
							Units[i].HP-=UnitGrid.TheGrid[Units[i].Trans.GridPoint].DamageZone;
							}
							Units[i].BleedNow=true;
							Units[i].damagetimer=0.5f;
						}
					}
					// Cached speed for ApplyMove, which derives spd and distance travelled from
					// it.
					Units[i].mgn=Units[i].MoveDirection.magnitude;
					// With a leader and no forced attack, the goal tracks the leader only while
					// FollowLeader is set, and otherwise stays as it was. With no leader, or
					// during a forced attack, the goal is cleared to zero, which other jobs read
					// as "no goal".
					if(Units[i].Leader!=null && Units[i].ForceAttack==false)
						{
							if(Units[i].FollowLeader==true)
								{
									Units[i].GoalLocation=Units[i].Leader.Position;
								}
						}
					else
						{
							Units[i].GoalLocation=zero;
						}
					if(Units[i].Enemy!=null)
					{
						if(Units[i].Enemy.InputMove==true)
						{
							Units[i].Trans.AttackingPlayer=true;
						}
						else
						{
							Units[i].Trans.AttackingPlayer=false;
						}
					}
					// A unit marked DeathOnLand dies here once its CurrentGrav is below 6 in
					// magnitude.
					if(Units[i].Trans.DeathOnLand==true && Mathf.Abs(Units[i].Trans.CurrentGrav)<6)
							{
							Units[i].HP=0;
							}
					// Adds units already led by the player's unit back to AiToCommand when they
					// are missing from it.
					if(PlayerControl.Rallyold==true)
						{
							if(Units[i].Leader!=null)
								{
									if(Units[i].Leader==PlayerControl.Dude && PlayerControl.AiToCommand.Contains(Units[i].Trans)==false)
										{
											PlayerControl.AiToCommand.Add(Units[i].Trans);
										}
								}
						}
					// Rally recruits same-team units within playerinfluence, while AiToCommand is
					// below maxai and the unit is not under input. Units not yet led by the player
					// lose their goal, guard and attack orders and their path, and get the
					// player's unit as leader with FollowLeader set.
					if(PlayerControl.PlayerRally==true)
						{
							if(Units[i].Trans.PlayerDistance<PlayerControl.playerinfluence && PlayerControl.Dude.Sold.Team==Units[i].Team)
								{
									if(PlayerControl.AiToCommand.Count<PlayerControl.maxai && Units[i].InputMove==false)
										{
											if(Units[i].Leader!=PlayerControl.Dude)
												{
													Units[i].GoalLocation=zero;
													Units[i].GuardLocation=false;
													Units[i].FollowLeader=false;
													Units[i].ForceAttack=false;
													PlayerControl.AiToCommand.Add(Units[i].Trans);
													Units[i].Leader=PlayerControl.Dude;
													Units[i].FollowLeader=true;
													Units[i].Path.Clear();
													Units[i].GotStart=true;
													Units[i].GuardLocation=false;
													Units[i].FollowLeader=true;
													Units[i].ForceAttack=false;
													Units[i].Path.Clear();
													
												}
										}
								}
						}
					// Cell changes are detected at this job's rate. CheckGridPoint also raises the
					// NeedPath flag that ComputePaths acts on.
					CheckGridPoint(i);
					if(last!=Units[i].MyMaster)
						{
							last=Units[i].MyMaster;
							Units[i].MyMaster.raycounter++;
							if(Units[i].MyMaster.raycounter>=Units[i].MyMaster.MaxRays)
							{
								Units[i].MyMaster.raycounter=0;
							}
						}
					// stop stays set only during a forced attack whose enemy still has HP above 0.
					// While stop is set, the first sample below is skipped and grid samples may
					// switch only to enemies within attack range plus TrueWidth.
					if(Units[i].ForceAttack==true)
						{

							if(Units[i].Enemy!=null)
							{
						if(Units[i].Enemy.HP<=0)
							{
								Units[i].stop=false;
							}
							}
							else
							{
								Units[i].stop=false;
							}
						

						}
					if(Units[i].ForceAttack==false)
						{
							Units[i].stop=false;
						}
					if(Units[i].stop==false)
						{
							if(Units[i].MyMaster.AttackNow==true || Units[i].InputMove==true)
							{
							int rd=rnd1.Next(0,Units[i].MyMaster.EnemysAI.Count);
							rd=Mathf.Min(rd,Units[i].MyMaster.EnemysAI.Count);
							if(Units[i].Trans.PlayOnce==false && Units[i].MyMaster.EnemysAI[rd].Units.Count>0)
							{
							int rd2=Mathf.Min(Units[i].MyMaster.EnemysAI[rd].Units.Count-1,Mathf.Max(0,rnd1.Next(0,Units[i].MyMaster.EnemysAI[rd].Units.Count-1)));
							float dst=Vector3.Distance(Units[i].Trans.Position,Units[i].MyMaster.EnemysAI[rd].Units[rd2].Trans.Position);
							float dst2=999999;
							int ss=0;
							bool vc=false;
							if(Units[i].CheckedVis==true && Units[i].EnemyVisible==false)
							{
							vc=true;
							}
							// Switches to the sampled enemy when it is nearer than the current
							// edst, or when the last ray check found the current enemy hidden
							// (vc). CheckedVis is cleared so RayVision checks the new target
							// afresh.
							if(dst<Units[i].edst || vc==true)
								{
									Units[i].CheckedVis=false;
									Units[i].Enemy=Units[i].MyMaster.EnemysAI[rd].Units[rd2];
								}
							}
							}
						}
						// Two grid samples per pass. j=0 looks at the unit's own cell and j=1 at a
						// random cell near a point ahead. Because && binds before ||, a unit under
						// input samples even while attacking or when AttackNow is off.
						for(int j=0; j<2; j++)
						{
						if(Units[i].Attacking==false && Units[i].Trans.PlayOnce==false && Units[i].MyMaster.AttackNow==true  || Units[i].InputMove==true)
						{
							int gp=Units[i].Trans.GridPoint;
							if(j>0)
								{
									gpv.x=UnitGrid.TheGrid[gp].Position.x;
									gpv.y=UnitGrid.TheGrid[gp].GroundHeight;
									gpv.z=UnitGrid.TheGrid[gp].Position.y;
									float gridmax=Units[i].MyMaster.VisibilityGridRange/2;
									// With VisibilityGridRange 10, the point moves 0..8 cells
									// along RotationDirection, then 5 cells back on x and z, then
									// 0..9 cells forward on each. The result is a box from -5 to
									// +4 cells around the point ahead.
									gpv+=(Units[i].RotationDirection.normalized*UnitGrid.us*rnd1.Next(0,(int)(Units[i].MyMaster.VisibilityGridRange*0.9f)));
									gpv.x-=(UnitGrid.us*gridmax);
									gpv.z-=(UnitGrid.us*gridmax);
									gpv.x+=(UnitGrid.us*rnd1.Next(0,(int)Units[i].MyMaster.VisibilityGridRange));
									gpv.z+=(UnitGrid.us*rnd1.Next(0,(int)Units[i].MyMaster.VisibilityGridRange));
									gp=UnitGrid.GetGridPosition(gpv);
								}
							if(UnitGrid.TheGrid[gp].AllUnits.Count>0)
							{
							int ss=rnd1.Next(0,UnitGrid.TheGrid[gp].AllUnits.Count-1);
							// A candidate must be on another team, have HP above 0, and belong to
							// a master without NoCombat.
							if(UnitGrid.TheGrid[gp].AllUnits[ss].Sold.Team!=Units[i].MyMaster.Team && UnitGrid.TheGrid[gp].AllUnits[ss].Sold.HP>0 && UnitGrid.TheGrid[gp].AllUnits[ss].Sold.MyMaster.NoCombat==false)
							{
								float dst=Vector3.Distance(Units[i].Trans.Position,UnitGrid.TheGrid[gp].AllUnits[ss].Position);
								float dst2=9999;
								if(Units[i].Enemy!=null)
								{
									dst2=Vector3.Distance(Units[i].Trans.Position,Units[i].Enemy.Trans.Position);
								}
								bool vc=false;
								if(Units[i].CheckedVis==true && Units[i].EnemyVisible==false)
								{
									vc=true;
								}
								// Takes the candidate if it is nearer than the current enemy (9999
								// when there is none) or if the current enemy was found hidden.
								if(dst<dst2 || vc==true)
								{
									if(Units[i].stop==false)
										{
											Units[i].CheckedVis=false;
											Units[i].Enemy=UnitGrid.TheGrid[gp].AllUnits[ss].Sold;
										}
									else if(dst<Units[i].MyMaster.UnitAttackRange+Units[i].MyMaster.TrueWidth)
										{
											Units[i].CheckedVis=false;
											Units[i].Enemy=UnitGrid.TheGrid[gp].AllUnits[ss].Sold;
										}
								}
							}
							}
						}
						}
					}
			}
		// The flag is set before the final yield, so Update may relaunch as soon as the loop body
		// is done.
		MoveThreadFinished5=true;
		yield return new WaitForSeconds(0);
	}
	/// <summary>
	/// Calls PathFind for each unit with a non-zero cell and HP above 0. PathFind returns at once
	/// unless NeedPath is set, so only units that CheckGridPoint flagged are searched.
	/// AverageNodesSearched is the mean over passes that searched more than 2 nodes, e.g. passes of
	/// 10 and 30 give 20.
	/// </summary>
	IEnumerator ComputePaths(Vector3 cpos)
	{
		PathesSearched=0;
		NodesSearched=0;
		for(int i=0; i<Units.Count; i++)
			{
				if(Units[i].Trans.GridPoint!=0 && Units[i].HP>0)
				{
				lastunit=i;
				PathFind(i);
				}
			}
			pc=0;
		// lastunit ends as the highest eligible index. When that is the final unit, or the list is
		// empty, it and PathesSearchedPass reset. PathesSearchedPass therefore sums searches only
		// across passes whose last unit was not eligible.
		if(lastunit>=Units.Count-1)
		{
			lastunit=0;
			PathesSearchedPass=0;
		}
		if(NodesSearched>2)
		{
			totalnodes+=NodesSearched;
			ncounter++;
			AverageNodesSearched=(int)((float)totalnodes/(float)ncounter);
		}
		PathesSearchedPass+=PathesSearched;
		MoveThreadFinished4=true;
		yield return new WaitForSeconds(0);
	}
	
	public bool StressTest;
	public int StressAmount=99;
	public float[] stuffs=null;
	public float framemlt;
	public float frametime;
	public int ClearPaths;
	int HalfUnits;
	/// <summary>
	/// Repeats StressAmount rounds (99 by default) over all units, yielding a BackgroundTask after
	/// each round. Each round moves the grid footprint of units flagged OccupyGrid and, for indices
	/// below HalfUnits, recomputes steering with GetMoveDirection. MoreTasks2 steers the rest.
	/// </summary>
	IEnumerator MoveThread(Vector3 cpos)
	{
		ThreadCalls1++;
		for(int sss=0; sss<StressAmount; sss++)
		{
		for(int i=0; i<Units.Count; i++)
			{
				if(Units[i].HP>0 || Units[i].Flying==true || Units[i].Trans.Grounded==false)
				{
					if(Units[i].OccupyGrid==true)
						{
							// Footprint radius in rings: GridSpaces, doubled under direct input,
							// so 2 becomes 4. The footprint comes off LastGridPoint with this
							// radius before it goes onto GridPoint.
							int gs=Units[i].MyMaster.GridSpaces;
							if(Units[i].InputMove==true)
							{
							gs*=2;
							}
							// Cell 0 means "no cell" throughout, so nothing is removed before a
							// unit's first placement.
							if(Units[i].Trans.GridPoint!=0)
							{
							UnoccupyPosition(Units[i].Trans.LastGridPoint,Units[i].Trans,gs);
							}
							OccupyPosition(Units[i].Trans.GridPoint,Units[i].Trans,gs,Units[i].MyMaster.ShowGSpace);
							Units[i].OccupyGrid=false;
						}
					if(i<HalfUnits)
					{
					GetMoveDirection(i);
					}
				}
			}
			yield return new BackgroundTask();
		}
		// pfcounter runs 1..PathFrameSave and wraps to 0 on the next pass. With 10, it returns to
		// 0 every eleventh pass.
		pfcounter++;
		if(pfcounter>PathFrameSave)
		{
			pfcounter=0;
		}
		MoveThreadFinished=true;
		yield return new WaitForSeconds(0);
	}
	public int BodysHidden=0;
	public static bool InfinitePiles=false;
	float ptime;
	Vector3 wpos;
	Vector3 wpos2;
	int nuketest;
	public static List<CharacterRenderer.CharacterTransform> BombedDudes;
	public  System.Random brnd;
	// Scratch of GetMoveDirection, run by loops 1 and 3, and of ApplyMove, run by loops 2 and 7
	// at the same time: each thread keeps its own copy.
	[ThreadStatic] static Vector3 ap;
	[ThreadStatic] static Vector2 emv;
	[ThreadStatic] static Vector2 emv2;
	[ThreadStatic] static Vector3 ggpos;
	Vector2 ups;
	Vector2 upsd;
	[ThreadStatic] static Vector3 gposs;
	Vector3 gpv;
	/// <summary>
	/// First applies queued blasts through DoBomb. Then it handles dead units that are not flying:
	/// grounded bodies settle upright, and a body stops rendering when it sits sunk below its cell
	/// with no neighbour within reach, or when its cell is Groundmaxed and InfinitePiles is off.
	/// Last comes ApplyMove for indices below HalfUnits.
	/// </summary>
	IEnumerator MoreTasks(Vector3 cpos)
	{
		System.Random rnd3=new System.Random();
		BodysHidden=0;
		DoBomb();
		for(int i=0; i<Units.Count; i++)
			{
			if(Units[i].HP<=0 && Units[i].Flying==false)
			{
				bool groundornot=true;
				if(Units[i].Flying==false && Units[i].Trans.Grounded==true)
				{
				// Zeroing Spin x and z and slerping toward it keeps only the body's yaw. At
				// delttime 0.02 each pass closes 3% of the gap.
				Units[i].Spin.x=0;
				Units[i].Spin.z=0;
				Units[i].Trans.Rotation=Quaternion.Slerp(Units[i].Trans.Rotation,Quaternion.Euler(Units[i].Spin),1.5f*delttime);
				}
				float TrueGroundHeight=UnitGrid.TheGrid[Units[i].Trans.GridPoint].GroundBoost+UnitGrid.TheGrid[Units[i].Trans.GridPoint].GroundHeight;
				// The body is sunk when it is more than 0.1 below the cell's ground plus boost. It
				// still counts as grounded if any of the 8 neighbours tops out less than 0.45
				// above it. With GroundHeight 2, a true height of 3 and a neighbour at 2.3, 2 >
				// 1.85, so it stays grounded.
				if(Units[i].GroundHeight<TrueGroundHeight-0.1f)
				{
					bool nearNeighbour=false;
					for(int j=0; j<8; j++)
						{

				float tgg=UnitGrid.TheGrid[UnitGrid.TheGrid[Units[i].Trans.GridPoint].Connections[j]].GroundBoost+UnitGrid.TheGrid[UnitGrid.TheGrid[Units[i].Trans.GridPoint].Connections[j]].GroundHeight;
				if(Units[i].GroundHeight>tgg-0.45f)
					{
					nearNeighbour=true;
					}
						}
					if(nearNeighbour==false)
						{
						groundornot=false;
						}
				}
				// Only rendered bodies of combat masters are hidden, and nothing here turns
				// rendering back on.
				if(Units[i].Trans.RenderCharacter==true && Units[i].MyMaster.NoCombat==false)
				{
					if(Units[i].Trans.Groundmaxed==true && InfinitePiles==false && Units[i].Trans.PlayOnce==false)
					{
					Units[i].Trans.RenderCharacter=false;
					groundornot=false;
					}
				if(groundornot==false)
				{
				if(Units[i].Trans.RenderCharacter==true)
				{
				Units[i].Trans.RenderCharacter=false;
				}
				}
				}
				}
			}
		for(int i=0; i<HalfUnits; i++)
			{
				
				if(Units[i].HP>0 || Units[i].Flying==true || Units[i].Trans.Grounded==false)
				{
					
					ApplyMove(i);
					}
				
			}
		MoveThreadFinished2=true;
		yield return new WaitForSeconds(0);
	}
	/// <summary>
	/// Applies movement from HalfUnits to the end, the share that MoreTasks leaves out.
	/// </summary>
	IEnumerator Move2(Vector3 cpos)
	{
		for(int i=HalfUnits; i<Units.Count; i++)
			{
				
				if(Units[i].HP>0 || Units[i].Flying==true || Units[i].Trans.Grounded==false)
				{
					
					ApplyMove(i);
					}
				
			}
		MoveThreadFinished7=true;
		yield return new WaitForSeconds(0);
	}
	
	
	/// <summary>
	/// Per-unit tactical upkeep. Fast units ram lighter enemies, the 8 neighbour cells give a
	/// surround count, indices from HalfUnits up are steered, and the rank slot is refreshed. Idle
	/// units turn to the squad's facing, the distance and direction to the enemy or goal are set,
	/// and the path is followed with a stepping probe. Units under direct input have their target
	/// replaced. It ends with DistanceFromGrid.
	/// </summary>
	IEnumerator MoreTasks2(Vector3 cpos)
	{
		System.Random rnd2=new System.Random();
		Vector3 gpos=zero;
		Vector3 gp=zero;
		for(int i=0; i<Units.Count; i++)
			{
				
				if(Units[i].HP>0 || Units[i].Flying==true || Units[i].Trans.Grounded==false)
				{
					
					// A unit faster than RamSpeedMin that is not busy attacking tests one random
					// unit in its own cell. An enemy with CWeight under three times this unit's
					// weight, within RamWidth, and whose master weighs less than two-thirds of
					// this unit's loses 1000 HP. That CWeight is doubled under input by
					// GetMoveDirection.
					if(Units[i].CurrentSpeed>Units[i].MyMaster.RamSpeedMin)
					{
						if(Units[i].Enemy==null || Units[i].Attacking==false)
						{
						if(UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits.Count>0)
						{
						int ss=rnd2.Next(0,UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits.Count-1);
						if(UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits[ss].Sold.Team!=Units[i].MyMaster.Team && UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits[ss].CWeight<Units[i].MyMaster.CharacterWeight*3.0f)
						{
							float dst=Vector3.Distance(Units[i].Trans.Position,UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits[ss].Position);
							if(dst<Units[i].MyMaster.RamWidth)
							{
								if(Units[i].MyMaster.CharacterWeight>UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits[ss].Sold.MyMaster.CharacterWeight*1.5f)
								{
									if(UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits[ss].Sold.HP>0)
									{
										UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits[ss].Sold.HP-=1000;
										if(UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits[ss].Sold.HP<=0)
											{
											    if(UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits[ss].Sold.MyMaster.IsChuck==false)
													{
											// Kill credit is given only when the hit takes HP to 0
											// or below and the victim's master is not IsChuck.
											Units[i].MyMaster.EnemiesKilled++;
													}
											}
									// The rammer slows by the weight ratio. Weights 100 and 50
									// give 1-0.5 = 0.5, which halves MoveDirection and LastDr.
									// This happens only when the victim had HP above 0.
									float dr2=1.0f-(UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits[ss].Sold.MyMaster.CharacterWeight/Units[i].MyMaster.CharacterWeight);
									Units[i].MoveDirection*=dr2;
									Units[i].LastDr*=dr2;
									}
								}
							}
						}
						}
						}
					}
					int tests;
					int lasts;
					int bs;
					// Counts neighbour cells holding more than 4 units. A count of 7 or 8 marks
					// the unit Surrounded, and SurroundFactor keeps the count (0..8), which
					// GetMoveDirection uses to slow the unit.
					if(Units[i].Trans.GridPoint!=0)
					{
					tests=0;
					lasts=999;
					for(bs=0; bs<8; bs++)
						{
						if(UnitGrid.TheGrid[UnitGrid.TheGrid[Units[i].Trans.GridPoint].Connections[bs]].AllUnits.Count>4)
							{
							tests++;
							}
						lasts=Mathf.Min(lasts,UnitGrid.TheGrid[UnitGrid.TheGrid[Units[i].Trans.GridPoint].Connections[bs]].AllUnits.Count);
						}
					if(tests>=7)
						{
							Units[i].Surrounded=true;
						}
					else
						{
							Units[i].Surrounded=false;
						}
						Units[i].SurroundFactor=tests;
					}
					
					// Steering for indices from HalfUnits up. Lower indices are steered in
					// MoveThread.
					if(i<HalfUnits)
					{
					}
					else
					{
						GetMoveDirection(i);
					}
					Units[i].GetRankPos=false;
					// The rank slot is the master's RankPosition[RankFront], shifted
					// FrontRowDistance.x against SquadRight and .y along SquadForward, then
					// snapped to its cell's centre in x and z at the unit's height. With rank
					// (10,y,10), right +x, forward +z and FrontRowDistance (2,3), it is (8,y,13)
					// before snapping.
					Vector3 SquadPos=Units[i].Trans.Position;
					SquadPos=Units[i].MyMaster.RankPosition[Units[i].RankFront];
					SquadPos-=Units[i].MyMaster.SquadRight*Units[i].FrontRowDistance.x;
					SquadPos+=Units[i].MyMaster.SquadForward*Units[i].FrontRowDistance.y;
					SquadPos.y=Units[i].Trans.Position.y;
					Vector2 pos2=UnitGrid.TheGrid[UnitGrid.GetGridPosition(SquadPos)].Position;
					SquadPos.x=pos2.x;
					SquadPos.z=pos2.y;
					Units[i].RankPos=SquadPos;
					Units[i].RankDst=Vector3.Distance(SquadPos,Units[i].Trans.Position);
					
					// With no waypoints and no attack going on, the unit turns toward SquadRight
					// by MaxTurn×delttime of the gap each pass.
					if(Units[i].WayPoints.Count<=0 && Units[i].MyMaster.AttackNow==false && Units[i].Attacking==false)
						{
						Units[i].Trans.Rotation=Quaternion.Lerp(Units[i].Trans.Rotation,Quaternion.LookRotation(Units[i].MyMaster.SquadRight),Units[i].MyMaster.MaxTurn*delttime);
						}
					if(Units[i].Enemy!=null)
					{
							// The placeholder enemy of a unit under direct input has no master, and no width.
							float darea=(Units[i].Enemy.MyMaster!=null ? Units[i].Enemy.MyMaster.TrueWidth : 0)+Units[i].MyMaster.TrueWidth*0.5f;
							// edst is the gap between bodies: centre distance minus the enemy's
							// full TrueWidth and half of this unit's. Centres 10 apart with widths
							// 2 and 2 give 10-3 = 7.
							Units[i].edst=Vector3.Distance(Units[i].Enemy.Trans.Position,Units[i].Trans.Position)-darea;
							Vector3 edr=Units[i].Enemy.Trans.Position;
							// GotoLocation has hysteresis. It turns off within 3 of the goal,
							// turns on beyond 6, and is unchanged in between. HoldGround or a jam
							// (eds) keeps it off. Beyond 12, edst becomes 9999 so combat checks
							// treat the enemy as far.
							if(Units[i].GoalLocation!=zero)
								{
									float dist=Vector3.Distance(Units[i].Trans.Position,Units[i].GoalLocation);
									bool eds=false;
									Vector3 FindP=Units[i].GoalLocation-Units[i].Trans.Position;
									Vector3 EnemyP=FindP.normalized;
									EnemyP=Units[i].Trans.Position+(EnemyP*UnitGrid.us*1.5f);
									// A jam means both this cell and the cell 1.5 cells toward the
									// goal hold 5 or more units, and the enemy is within attack
									// range plus both widths plus 1.
									if(UnitGrid.TheGrid[Units[i].Trans.GridPoint].AllUnits.Count>=5 && UnitGrid.TheGrid[UnitGrid.GetGridPosition(EnemyP)].AllUnits.Count>=5 && Vector3.Distance(Units[i].Trans.Position,Units[i].Enemy.Trans.Position)<Units[i].MyMaster.UnitAttackRange+Units[i].MyMaster.TrueWidth+Units[i].Enemy.MyMaster.TrueWidth+1)
									{
										eds=true;
									}
									if(dist<3 || PlayerControl.HoldGround==true || eds==true)
									{
									Units[i].GotoLocation=false;
									}
									if(dist>6 && PlayerControl.HoldGround==false && eds==false)
									{
									Units[i].GotoLocation=true;
									}
									if(dist>12 && PlayerControl.HoldGround==false && eds==false)
									{
									Units[i].edst=9999;
									}
									if(Units[i].GotoLocation==true)
									{
									edr=Units[i].GoalLocation;
									}
								}
							edr.y=Units[i].Trans.Position.y;
						// Paths are followed only when Path holds more than 2 cells and the unit
						// is neither attacking nor idling in attack. Path[1] is the cell steered
						// for.
						if(Units[i].Path.Count>2 && Units[i].Attacking==false && Units[i].AttackIdle==false)
						{
							gp.x=UnitGrid.TheGrid[Units[i].Path[1]].Position.x;
							gp.y=Units[i].GroundHeight;
							gp.z=UnitGrid.TheGrid[Units[i].Path[1]].Position.y;
							
							
							// pviscount steps one unit of distance farther along the line to the
							// enemy each pass. An Occupied cell restarts it. Reaching the enemy's
							// cell clears Path and sets TargetVisible, so the direct-to-target
							// branch below takes over. After 30 steps it restarts with
							// TargetVisible false.
							if(Units[i].Enemy!=null)
							{
								Units[i].pviscount++;
								Vector3 ViewDir=Units[i].Enemy.Trans.Position-Units[i].Trans.Position;
								Vector3 ViewNor=ViewDir.normalized;
								int vgp=UnitGrid.GetGridPosition(Units[i].Trans.Position+ViewNor*Units[i].pviscount);
								if(UnitGrid.TheGrid[vgp].Occupied==true)
								{
									Units[i].pviscount=0;
								}
								else
								{
								if(Units[i].Enemy.Trans.GridPoint==vgp)
								{
									Units[i].Path.Clear();
									Units[i].TargetVisible=true;
									Units[i].pviscount=0;
								}
								if(Units[i].pviscount>30)
								{
									Units[i].pviscount=0;
									Units[i].TargetVisible=false;
								}
								}
							}
							// Within one cell size of Path[1], that waypoint is dropped and the
							// next one becomes the target.
							if(Vector3.Distance(gp,Units[i].Trans.Position)<UnitGrid.us)
							{
								if(Units[i].Path.Count>1)
								{
								Units[i].Path.RemoveAt(1);
								}
								Units[i].viscount=0;
							}
							else
							{
								// The same probe toward Path[1] uses viscount. An Occupied or
								// portal cell resets it, reaching Path[1] drops that waypoint as a
								// shortcut, and after 50 steps it restarts.
								Units[i].viscount++;
							Vector3 ViewDir=gp-Units[i].Trans.Position;
								Vector3 ViewNor=ViewDir.normalized;
								int vgp=UnitGrid.GetGridPosition(Units[i].Trans.Position+ViewNor*Units[i].viscount);
								if(UnitGrid.TheGrid[vgp].Occupied==true || UnitGrid.TheGrid[vgp].port!=null)
								{
									Units[i].viscount=0;
								}
								else
								{
							if(Units[i].Path.Count>1 && vgp==Units[i].Path[1])
							{
							Units[i].Path.RemoveAt(1);
							Units[i].viscount=0;
							}
							if(Units[i].viscount>50)
							{
								Units[i].viscount=0;
								
							}
								}
								
							}
							
							Units[i].enemydr=Vector3.Normalize(gp-Units[i].Trans.Position);
						}
						else
						{
							Units[i].enemydr=Vector3.Normalize(edr-Units[i].Trans.Position);
						}
					}
					else
					{
						// With no enemy, edst is far and enemydr simply follows the current
						// MoveDirection.
						Units[i].edst=99999;
						Units[i].enemydr=Units[i].MoveDirection;
					}
					
				// Unless an attack animation is playing, input turns the unit into a mover.
				// Attacking is turned off, the animation loops, Enemy becomes the far placeholder,
				// and a one-shot animation is cut off with Reset.
				if(Units[i].InputDirection!=zero)
					{
						bool atkanim=false;
						for(bs=0; bs<Units[i].MyMaster.AttackAnimsId.Length; bs++)
						{
							if(Units[i].Trans.Animation==Units[i].MyMaster.AttackAnimsId[bs])
							{
								atkanim=true;
							}
						}
						if(atkanim==false)
						{
				Units[i].Moving=true;
				Units[i].Attacking=false;
				Units[i].edst=99999;
				Units[i].Trans.Loop=true;
				Units[i].Enemy=Temp;
							if(Units[i].Trans.PlayOnce==true)
								{
								Units[i].Trans.PlayOnce=false;
								Units[i].Trans.Reset=true;
								}
						}
					}
				
				float precision=UnitGrid.us*0.15f;
				// Distance from a point a quarter cell past the cell's Position in x and z, at the
				// unit's own height.
				gpos.x=UnitGrid.TheGrid[Units[i].Trans.GridPoint].Position.x;
				gpos.y=Units[i].Trans.Position.y;
				gpos.z=UnitGrid.TheGrid[Units[i].Trans.GridPoint].Position.y;
				gpos.x+=UnitGrid.us*0.25f;
				gpos.z+=UnitGrid.us*0.25f;
				Units[i].DistanceFromGrid=Vector3.Distance(Units[i].Trans.Position,gpos);
				
				Units[i].newgrid=true;
				
				}
				
			}
		MoveThreadFinished3=true;
		yield return new WaitForSeconds(0);
	}
	
	/// <summary>
	/// Builds a unit's steering and writes MoveDirection, LastDr, AvoidDirection and
	/// RotationDirection, only when WayPoints is not empty. WayPoints[0] holds a direction. It is
	/// zeroed for flyers, keeps horizontal motion while airborne, is zeroed while holding at a goal
	/// with the enemy far, is replaced by the AvoidCrowd direction, and is damped when surrounded.
	/// Pushes from units in the cell and from nearby obstacle cells are added, clamped, smoothed by
	/// acceleration, and scaled by move speed.
	/// </summary>
	void GetMoveDirection(int unit)
	{

		if(unit<Units.Count)
		{
		if(Units[unit].InputMove==true)
			{
				// Under input, CWeight is doubled, which makes the unit harder to push and harder
				// to ram. It is also the weight in the push formula below.
				Units[unit].Trans.CWeight=Units[unit].MyMaster.CharacterWeight*2;
				if(Units[unit].WayPoints.Count==0)
				{
					Units[unit].WayPoints.Add(Units[unit].InputDirection);
				}
				else
				{
					Units[unit].WayPoints[0]=Units[unit].InputDirection;
				}
			}
			else
			{
				Units[unit].Trans.CWeight=Units[unit].MyMaster.CharacterWeight;
				Units[unit].Trans.CWidth=Units[unit].MyMaster.CharacterWidth;
			}
			bool grnd=false;
			if(Units[unit].HP>0 || Units[unit].Flying==true || Units[unit].Trans.Grounded==false)
			{
				grnd=true;
			}
		if(Units[unit].WayPoints.Count>0)
		{
		if(grnd==true && unit<Units.Count && Units[unit].WayPoints.Count>0)
				{
				Vector3 wpt=Units[unit].WayPoints[0];
				Vector3 ddr=wpt;
				if(Units[unit].Flying==true)
				{
					ddr=zero;
				}
				if(Units[unit].Trans.Grounded==false)
				{
					ddr.x=Units[unit].MoveDirection.x;
					ddr.z=Units[unit].MoveDirection.z;
				}
				// Holding at a goal (GotoLocation off) stops steering unless edst is within attack
				// range plus 8.
				if(Units[unit].GoalLocation!=zero)
				{
				if(Units[unit].GotoLocation==false)
					{
						if(Units[unit].edst>8+Units[unit].MyMaster.UnitAttackRange)
						{
						ddr=zero;
						}
					}
				}
				if(Units[unit].AvoidCrowd!=0)
				{
				ap.x=UnitGrid.TheGrid[Units[unit].AvoidCrowd].Position.x;
				ap.y=Units[unit].Trans.Position.y;
				ap.z=UnitGrid.TheGrid[Units[unit].AvoidCrowd].Position.y;
				
				Vector3 apne=ap-Units[unit].Trans.Position;
				ddr=apne.normalized;
				}
				// Surround damping. AI units with SurroundFactor 8 get 5/8 = 0.625 here, and input
				// units get 0.6 when the factor is above 4. Both get another 0.7 after avoidance
				// is added.
				if(Units[unit].SurroundFactor>5)
				{
					if(Units[unit].InputMove==false)
					{
						ddr*=5.0f/Units[unit].SurroundFactor;
					}
				}
				if(Units[unit].SurroundFactor>4)
				{
					if(Units[unit].InputMove==true)
					{
						ddr*=0.6f;
					}
				}
				Vector3 fdr=ddr;
					
					bool AtkStop=false;
					Vector3 AvPush=zero;
					Vector3 bud=zero;
					List<CharacterRenderer.CharacterTransform> rg=UnitGrid.TheGrid[Units[unit].Trans.GridPoint].AllUnits;
					int gpl=rg.Count;
					bool Fix=false;
					Vector3 Gd=Vector3.Cross(Units[unit].MoveDirection,Vector3.up);
					Vector3 Ww=zero;
					Vector3 Ggj=zero;
					Vector3 Gag=zero;
					Units[unit].CollisionPoint=zero;
					// For each other unit in the cell, other than the current enemy, distance is
					// measured in units of us×max(1, its GridSpaces). Inside 1, it pushes away by
					// (1-distance)×(both widths)×min(1, (its CWeight/own CWeight)^4). A ratio of
					// 0.5 gives 0.0625, so light units barely move heavy ones. A same-team input
					// mover with a direction sets CollisionPoint.
					for(int j=0; j<gpl; j++)
					{
						if(j<rg.Count-1 && rg[j]!=Units[unit].Trans && rg[j].Sold!=Units[unit].Enemy)
						{
						Ggj=rg[j].Position;
						Ggj.y=Units[unit].Trans.Position.y;
						float spread=Mathf.Max(1,rg[j].Sold.MyMaster.GridSpaces);
						float df=UnitGrid.us*spread;
						
						emv.x=Units[unit].Trans.Position.x;
						emv.y=Units[unit].Trans.Position.z;
						emv2.x=Ggj.x;
						emv2.y=Ggj.z;
						float distance=Vector2.Distance(emv,emv2)/df;
						if(rg[j].Sold.InputMove==true && rg[j].Sold.Team==Units[unit].Team && rg[j].Sold.InputDirection!=zero)
							{
								Units[unit].CollisionPoint=Ggj;
							}
						if(distance<1)
						{
						float aw=Units[unit].MyMaster.CharacterWidth+rg[j].CWidth;
						aw*=Mathf.Min(1,Mathf.Pow(rg[j].CWeight/Units[unit].Trans.CWeight,4));
						
						Vector3 wnx=Units[unit].Trans.Position-Ggj;
						Ww=wnx.normalized;
						AvPush+=((1-distance)*Ww)*aw;
						}
						}
					}
				// If the unit's own cell has no NearObstacles, the cell one us ahead along
				// MoveDirection is checked instead, and its push uses 1 instead of 4.
				bool WallCheck=false;
				UnitGrid.GridPoint SGrid=UnitGrid.TheGrid[Units[unit].Trans.GridPoint];
				UnitGrid.GridPoint SGrid2;
				if(SGrid.NearObstacles.Count<=0)
					{
						SGrid2=SGrid;
						ggpos.x=SGrid.Position.x;
						ggpos.z=SGrid.Position.y;
						ggpos.y=0;
						ggpos+=Units[unit].MoveDirection*UnitGrid.us;
						SGrid=UnitGrid.TheGrid[UnitGrid.GetGridPosition(ggpos)];
						WallCheck=true;
					}
				if(SGrid.NearObstacles.Count>0)
				{
					int na=-1;
					float na2=999;
					gpl=SGrid.NearObstacles.Count;
					float na3=999;
					bool ff=false;
					for(int j=0; j<gpl; j++)
					{
						UnitGrid.GridPoint bub=UnitGrid.TheGrid[SGrid.NearObstacles[j]];
						bool blocking=true;
						// A higher obstacle cell always blocks. For a grounded AI unit whose
						// master avoids cliffs, a cell at least 1.1 cells lower also blocks and
						// sets ff, which stops later cells from setting CollisionPoint. For any
						// other unit, lower cells do not block.
						if(Units[unit].MyMaster.AvoidCliffs==false || Units[unit].InputMove==true ||  Units[unit].Trans.Grounded==false)
							{
							if(bub.GroundHeight>Units[unit].GroundHeight)
							{
								
							}
							else
							{
								blocking=false;
							}
							}
						else
							{
								float dfg=(bub.GroundHeight+(UnitGrid.us*1.1f))-Units[unit].GroundHeight;
								if(dfg<=0)
								{
									ff=true;
								}
								else
								{
									blocking=false;
								}
								if(bub.GroundHeight>Units[unit].GroundHeight)
								{
								blocking=true;
								}
							}
						if(blocking==true)
						{
						Ggj.x=bub.Position.x;
						Ggj.y=0;
						Ggj.z=bub.Position.y;
						Ggj.y=Units[unit].Trans.Position.y;
						float df=UnitGrid.us;
						
						emv.x=Units[unit].Trans.Position.x;
						emv.y=Units[unit].Trans.Position.z;
						emv2.x=Ggj.x;
						emv2.y=Ggj.z;
						// Blocking cells push within 4 cells. With us 1, a cell 2 away gives
						// distance 0.5 and a push of 4 (or 1 with WallCheck). The nearest one,
						// while ff is off, becomes CollisionPoint.
						float distance=Vector2.Distance(emv,emv2)/(UnitGrid.us*4);
						if(distance<1)
						{
							Ww=(Units[unit].Trans.Position-Ggj).normalized;
							if(distance<na3 && ff==false)
							{
								Units[unit].CollisionPoint=Ggj;
								na3=distance;
							}
							float dda=4;
							if(WallCheck==true)
								{
									dda=1;
								}
							bud+=(Ww*dda);
						}
						}
					}
				}
					Vector3 IsRank=zero;
					float ifc=1;
					bool olx=false;
					if(Units[unit].Leader!=null && PlayerControl.HoldGround==true)
						{
							olx=true;
						}
					bool hid=false;
					if(Units[unit].MyMaster.HoldPosition==true)
					{
						// A HoldPosition unit that is grounded, settled (GroundedTimer at most 0)
						// and without a leader holds still, unless its enemy is attacking it back
						// in melee. A led unit during HoldGround holds too. Holding sets ifc to 0,
						// which zeroes drx.
						if(Units[unit].Flying==false && Units[unit].Trans.Grounded==true && Units[unit].GroundedTimer<=0 && Units[unit].Leader==null)
							{
								if(Units[unit].Enemy!=null)
										{
											if(Units[unit].Enemy.Enemy==Units[unit] && Units[unit].Enemy.Attacking==true && Units[unit].Enemy.MyMaster.Ranged==false)
												{
													
												}
											else
												{
													hid=true;
												}
										}
									else
										{
											hid=true;
										}	
							}
					}
								if(hid==true && Units[unit].InputMove==false && Units[unit].GotoLocation==false || olx==true)
								{
									
									Vector3 Rm=Units[unit].Trans.Position-Units[unit].MyMaster.RankPosition[Units[unit].RankFront];
									Vector3 Not=Rm.normalized;
									float ddff=Vector3.Dot(Not,Units[unit].MyMaster.SquadRight);
									ifc=0.0f;

								}
				// Unit pushes are divided by (wall push size + 0.2). With no wall push they count
				// ×5, and beside a push of size 4 they count about ×0.24.
				Units[unit].AvoidDirection=((AvPush/(bud.magnitude+0.2f))+bud);
				// ss is the sign of the sideways direction Gd against the push, scaled by 999 and
				// clamped, so it is ±1 except for near-zero dot products. AI units then blend 0.7
				// of this sideways dodge with 0.3 of the push, while input units take the raw
				// pushes.
				float ss=Mathf.Max(-1,Mathf.Min(1,Vector3.Dot(Gd,Units[unit].AvoidDirection)*999));
					if(Units[unit].InputMove==false)
					{
					Gd*=ss;
					}
					
				if(Units[unit].InputMove==false)
					{
						Gd=Gd*0.7f+Units[unit].AvoidDirection*0.3f;
					}
				else
					{
						Gd=AvPush+bud;
					}
				Units[unit].AvoidDirection=Gd;
				
				ddr+=Units[unit].AvoidDirection;
				// Only x and z are clamped to [-1,1], per axis, so a diagonal can reach length √2.
				ddr.x=Mathf.Min(1,Mathf.Max(-1,(ddr.x)));
				ddr.z=Mathf.Min(1,Mathf.Max(-1,(ddr.z)));
				
				
				Units[unit].AvoidDirection=ddr;
				float MAC=Units[unit].MyMaster.MaxAcceleration;
				if(Units[unit].InputMove==true && Units[unit].Trans.Grounded==true)
				{
					MAC=Units[unit].MyMaster.MaxAcceleration*2;
				}
				if(Units[unit].SurroundFactor>4)
				{
					ddr*=0.7f;
				}
				// Each pass moves LastDr toward ddr by Threadtime×MAC. At 0.05 s with
				// MaxAcceleration 4 that is 0.2 of the gap, and MAC is doubled for grounded input
				// units.
				Vector3 drx=(Vector3.Lerp(Units[unit].LastDr,ddr,(Threadtime*MAC)))*ifc;
				Units[unit].LastDr=drx;
				float mgn=drx.magnitude;
				// The magnitude is scaled by FramesHeld×10 before the thresholds. With FramesHeld
				// 0, an AI unit's MoveDirection becomes zero.
				mgn*=Units[unit].FramesHeld*10;
				// When the battle is over, only input units keep steering.
				if(CompanyAI.BattleOver==false || Units[unit].InputMove==true)
				{
					if(mgn>0.01f)
					{
						if(Units[unit].Trans.Grounded==true)
						{
							Units[unit].MoveDirection=drx*Units[unit].MyMaster.UnitMoveSpeed;
						}
						else
						{
							Units[unit].MoveDirection=drx*4.0f;
						}
					}
					else
					{
						if(Units[unit].InputMove==false)
						{
							Units[unit].MoveDirection=zero;
						}
					}
				}
				drx.y=0;
				// Four-legged grounded units aim at the ground point one drx ahead, so
				// RotationDirection tilts with the slope. Other units aim flat.
				if(Units[unit].Attacking==false && mgn>0.1f && Units[unit].Flying==false)
				{
				if(Units[unit].MyMaster.FourLegs==true)
					{
						
						if(Units[unit].Trans.Grounded==true)
							{
						drx=Units[unit].Trans.Position+(drx);
						int gp=UnitGrid.GetGridPosition(drx);
						drx.y=UnitGrid.TheGrid[gp].GroundHeight+UnitGrid.TheGrid[gp].GroundBoost;
						Units[unit].RotationDirection=drx-Units[unit].Trans.Position;
							}
					}
					else
					{
					Units[unit].RotationDirection=drx;
					}
				}
				}
		}
		}

	}
	Vector3 zero2;
		/// <summary>
		/// Moves one unit and settles it on the ground. It derives speed ratios, pushes off
		/// CollisionPoint, turns, picks the run, walk, idle or fall animation, and advances
		/// Position (AI) or PlayerControl.PlayerMove (input). It refreshes GroundHeight after
		/// enough travel and handles falling, gravity build-up, fall damage and death on landing.
		/// </summary>
		void ApplyMove(int unit)
		{
			if(Units[unit].InputMove==true)
			{
				if(Units[unit].HP<=0)
				{
					Units[unit].InputMove=false;
				}
				if(Units[unit].Trans.Grounded==true && Units[unit].Flying==false)
				{
					PlayerControl.PlayerMove=zero;
				}
			}
			if(CompanyAI.BattleOver==true && Units[unit].InputMove==false && Units[unit].Trans.Grounded==true && Units[unit].Flying==false)
			{
				if(Units[unit].InputMove==false)
				{
				Units[unit].MoveDirection=zero;
				}
			}
			Vector3 TempDr=Units[unit].MoveDirection;
				// spd is the fraction of full speed: mgn 3 with UnitMoveSpeed 6 gives 0.5.
				Units[unit].spd=Units[unit].mgn/Units[unit].MyMaster.UnitMoveSpeed;
				float frm=framemlt;
				// When this job runs slowly (framemlt below 1), a cell ahead holding at most 4
				// units pulls frm toward 1 by 1-count/12. With framemlt 0.5 and 3 units, frm =
				// 0.5+0.5×0.75 = 0.875.
				if(frm<1)
				{
					gposs.x=UnitGrid.TheGrid[Units[unit].Trans.GridPoint].Position.x;
					gposs.y=UnitGrid.TheGrid[Units[unit].Trans.GridPoint].GroundHeight;
					gposs.z=UnitGrid.TheGrid[Units[unit].Trans.GridPoint].Position.y;
					gposs+=Units[unit].MoveDirection.normalized*UnitGrid.us;
					int gps=UnitGrid.GetGridPosition(gposs);
					if(UnitGrid.TheGrid[gps].AllUnits.Count<=4)
					{
						ClearPaths++;
								
						float mlt4=1-(UnitGrid.TheGrid[gps].AllUnits.Count/12.0f);
						frm=Mathf.Lerp(frm,1,mlt4);
						
					}
				}
				// movenerf = min(1, spd×ProximitySpeed×frm), and spdtot = spd×movenerf. spd 0.8,
				// ProximitySpeed 2 and frm 1 give movenerf 1 and spdtot 0.8, while spd 0.3 gives
				// 0.6 and 0.18.
				Units[unit].movenerf=Mathf.Min(1.0f,Units[unit].spd*(Units[unit].MyMaster.ProximitySpeed*(frm)));
				Units[unit].spdtot=(Units[unit].spd*Units[unit].movenerf);
			bool PlayOnce=Units[unit].Trans.PlayOnce;
			bool Movecheck=false;
				if(Units[unit].HP>0 || Units[unit].Flying==true || Units[unit].Trans.Grounded==false ||Units[unit].Moving==true)
				{
					Movecheck=true;
				}
			
				// Only units flagged Moving by other code move here, and a master with DisableMove
				// stops it.
				if(Movecheck==true && Units[unit].MyMaster.DisableMove==false && Units[unit].Moving==true)
				{
					Units[unit].Trans.PlayOnce=false;
					Vector3 CollideControl=zero;
					// Near the ground, and not dying, a CollisionPoint within one cell plus 1 of
					// clearance pushes the unit away by max(mgn,0.5)×1.1×delttime.
					if(Units[unit].CollisionPoint!=zero)
					{
					if(Units[unit].Trans.Position.y-1<Units[unit].GroundHeight && Units[unit].Trans.DeathOnLand==false)
					{
					Vector3 nxr=Units[unit].CollisionPoint;
					nxr.y=Units[unit].Trans.Position.y;
					Units[unit].CollisionPoint=nxr;
						float d4=UnitGrid.us;
						
						float d3=Vector3.Distance(Units[unit].CollisionPoint,Units[unit].Trans.Position)-d4;
						
						if(d3<=1)
						{
							d3=Mathf.Max(d3,0);
						Vector3 dr2=Units[unit].CollisionPoint-Units[unit].Trans.Position;
						Vector3 vndr=dr2.normalized;
						CollideControl=-((vndr)*(Mathf.Max(Units[unit].mgn,0.5f))*1.1f*delttime);
						}
						}
					}
					float TrueAccel=1.0f;
						Vector3 dr=Units[unit].MoveDirection;
						float mgn=Units[unit].mgn;
						float spd=Units[unit].spd;
						
						Units[unit].Attacking=false;
						Units[unit].Trans.PlayOnce=false;
						Units[unit].MyMaster.UnitsRunning+=1;
						float mlt=Units[unit].movenerf;
						float mlt2=Units[unit].spdtot;
						Units[unit].ProcessCounter=0;
						
						if(Units[unit].RotationDirection!=zero)
						{
						Units[unit].nxt=Quaternion.LookRotation(Units[unit].RotationDirection);
						}
						if(Units[unit].RotationDirection!=zero)
							{
						float msl=Units[unit].MyMaster.DistanceTurningFrames;
						msl=1;
							if(Units[unit].Attacking==false)
								{
								// Turn speed grows with MaxTurn, movenerf, limitmove and speed,
								// and (spd+0.1)×1.5 caps at 1 from spd 0.57.
								Units[unit].Trans.Rotation=Quaternion.Lerp(Units[unit].Trans.Rotation,Units[unit].nxt,(Units[unit].MyMaster.MaxTurn*msl*mlt*Units[unit].MyMaster.limitmove*Mathf.Min(1,(spd+0.1f)*1.5f)));
								}
							}
						// Animation bands by spdtot: above 0.64 run, 0.2 to 0.55 walk, below 0.2
						// idle. From 0.55 to 0.64 the current animation stays.
						if(mlt2>0.64f)
						{
						Units[unit].Trans.Speed=Units[unit].MyMaster.RunAnimationSpeed*mlt2*frametime;
						bool isfalling=false;
						// The fall animation and spin apply only to units that are flying and not
						// grounded.
						if(Units[unit].Trans.Grounded==false && Units[unit].Flying==true)
						{
							isfalling=true;
						}
						if(Units[unit].Trans.CrossFading==false || isfalling==true)
						{
						if(isfalling==false)
						{
							Units[unit].Trans.Animation=Units[unit].MyMaster.RunAnimId;
						}
						else
						{
							Units[unit].Trans.Animation=Units[unit].MyMaster.FallAnimId;
							Units[unit].Trans.Speed=2.2f;
							Units[unit].Trans.Loop=true;
							Units[unit].Trans.PlayOnce=false;
							Units[unit].Trans.CrossFading=false;
							if(Units[unit].hforce>2.2f)
							{
							if(Units[unit].GenerateRandomSpin==true)
								{
								// Each spin axis gets a random value in [-1, 0.998]. Values within
								// ±0.1 become 0.1, so every axis turns.
								Units[unit].SpinDirection.x=-1+(rnds.Next(0,1000)/500.0f);
								if(Units[unit].SpinDirection.x<0.1f && Units[unit].SpinDirection.x>-0.1f)
									{
									Units[unit].SpinDirection.x=0.1f;
									}
								Units[unit].SpinDirection.y=-1+(rnds.Next(0,1000)/500.0f);
								if(Units[unit].SpinDirection.y<0.1f && Units[unit].SpinDirection.y>-0.1f)
									{
									Units[unit].SpinDirection.y=0.1f;
									}
								Units[unit].SpinDirection.z=-1+(rnds.Next(0,1000)/500.0f);
								if(Units[unit].SpinDirection.z<0.1f && Units[unit].SpinDirection.z>-0.1f)
									{
									Units[unit].SpinDirection.z=0.1f;
									}
								Units[unit].GenerateRandomSpin=false;
								}
							// tf = min(hforce/13,1)+0.3, so hforce 6.5 gives 0.8. Spin x grows 9
							// times as fast as y and z.
							float tf=Mathf.Min(Units[unit].hforce/13.0f,1)+0.3f;
							Units[unit].Spin.x+=Units[unit].SpinDirection.x*delttime*900*tf;
							Units[unit].Spin.y+=Units[unit].SpinDirection.y*delttime*100*tf;
							Units[unit].Spin.z+=Units[unit].SpinDirection.z*delttime*100*tf;
				Units[unit].Trans.Rotation=Quaternion.Lerp(Units[unit].Trans.Rotation,Quaternion.Euler(Units[unit].Spin),60*tf*delttime);
							}
						}
						}
						if(isfalling==false && Units[unit].Spin.x!=0)
							{
							Units[unit].Spin.x=0;
							Units[unit].Spin.z=0;
							}
						}
						if(mlt2>0.2f && mlt2<0.55f)
							{
						Units[unit].Trans.Speed=Units[unit].MyMaster.WalkAnimationSpeed*mlt2*1.5f*frametime;
						if(Units[unit].Trans.CrossFading==false)
							{
						Units[unit].Trans.Animation=Units[unit].MyMaster.WalkAnimId;
							}
							}
						if(mlt2<0.2f)
							{
							if(Units[unit].Trans.CrossFading==false)
								{
						Units[unit].Trans.Animation=Units[unit].MyMaster.IdleAnimId;	
						Units[unit].Trans.Speed=Units[unit].MyMaster.IdleAnimationSpeed;
						}
							}
						// Units below spd 0.2 do not move. AI units move by dr×delttime×mlt, while
						// input units hand a per-second velocity to PlayerControl.PlayerMove.
						if(spd>0.2f)
						{
							if(Units[unit].InputMove==false)
							{
						Units[unit].Trans.Position+=dr*delttime*mlt+CollideControl;
							}
							else
							{
							PlayerControl.PlayerMove=dr*mlt+CollideControl;
							}
						Units[unit].CurrentSpeed=mlt2;
						Units[unit].DistanceTravel+=(mgn*delttime*mlt);
						}
						
				// GroundHeight is refreshed once DistanceTravel reaches GroundNorm.y-0.83. On flat
				// ground (y=1) that is every 0.17 travelled, and steeper cells refresh sooner,
				// down to every pass at y≤0.83.
				if(Units[unit].DistanceTravel>=UnitGrid.TheGrid[Units[unit].Trans.GridPoint].GroundNorm.y-0.83f)
					{
						Units[unit].GroundHeight=GetGroundHeight(zero,Units[unit].Trans.GridPoint,unit);
						Units[unit].DistanceTravel=0;
					}
					// From keeps the unit's height after it is lifted to at least the ground, so
					// d2 = ground - From.y measures how far the unit is above the ground.
					Units[unit].Trans.Position.y=Mathf.Max(Units[unit].GroundHeight,Units[unit].Trans.Position.y);
				Vector3 From=Units[unit].Trans.Position;
				
					float ert=Units[unit].GroundHeight;
					Units[unit].Trans.Position.y=Units[unit].GroundHeight;
					float d2=Units[unit].GroundHeight-From.y;
					// A unit marked DeathOnLand dies once it is within 0.5 of the ground.
					if(Mathf.Abs(d2)<0.5f && Units[unit].Trans.DeathOnLand==true)
							{
							Units[unit].HP=0;
							}
					if(Mathf.Abs(d2)>0.1f)
					{
						if(d2>0.1f)
						{
							if(Units[unit].Trans.DeathOnLand==true)
							{
							Units[unit].HP=0;
							if(Units[unit].HP>0)
								{
							Units[unit].Trans.DeathOnLand=false;
								}
							}
						}
						else
						{
							if(d2<-0.1f)
								{
								
								// More than 0.1 above the ground the unit falls, and more than 0.2
								// above it counts as airborne. Gravity grows by 9×delttime per
								// pass. Above 10 it stores fall damage (grav-10)^3.3, so 12 gives
								// about 9.85, and damage above HP marks DeathOnLand.
								if(d2<-0.2f)
								{
								Units[unit].Trans.Grounded=false;
								}
								
								d2=-1.0f;
								
						Units[unit].Trans.CurrentGrav+=9.0f*delttime;
						if(Units[unit].Trans.CurrentGrav>10 && Units[unit].MyMaster.IsChuck==false)
							{
								Units[unit].FallDamage=Mathf.Pow(Units[unit].Trans.CurrentGrav-10,3.3f);
									if(Units[unit].FallDamage>Units[unit].HP)
										{
											Units[unit].Trans.DeathOnLand=true;
										}
							
							}
								}
							else
						{
							if(Units[unit].Trans.DeathOnLand==true)
							{
								Units[unit].HP=0;
							}
							Units[unit].Trans.Position.y=Units[unit].GroundHeight;
							Units[unit].Trans.CurrentGrav=0;
						}
						
						}
						// d2 is now -1, so AI units drop CurrentGrav×delttime per pass. Position
						// is then rewritten from From, replacing the snap to the ground.
						if(Units[unit].InputMove==false)
							{
						From.y+=d2*Units[unit].Trans.CurrentGrav*delttime;
							}
						if(Units[unit].InputMove==true)
							{
						PlayerControl.PlayerMove.y+=d2*Units[unit].Trans.CurrentGrav;
							}
						Units[unit].Trans.Position=From;
					}
					else
					{
						
						// Within 0.1 of the ground the unit lands: gravity resets and Grounded is
						// set.
						Units[unit].Trans.CurrentGrav=0;
						Units[unit].Trans.Grounded=true;
					}
				}
		}
		/// <summary>
		/// For each unit: Flying is cleared after enough flight time once grounded, crowd-avoidance
		/// cells are chosen, and AvoidCrowd counts down. Every third pass per unit, a ray marches
		/// from the unit's head toward the enemy's head in steps of one cell size, up to
		/// VisionRange steps, and sets EnemyVisible.
		/// </summary>
		IEnumerator RayVision()
		{
			Vector3 CurrentRayPos=zero;
			Vector3 GoalPos=zero;
			Vector3 edr=zero;
			int gtest=0;
			bool past=false;
			bool see=false;
			System.Random prnd=new System.Random();
			Vector3 randr=zero;
			Vector3 ggtest=zero;
			Vector2 pp=zero2;
			Vector3 np=zero;
			int gridtest=0;
			int gridtest2=0;
			for(int i=0; i<Units.Count; i++)
			{
				// flycheck adds delttime while Flying. Once it reaches 0.25 and the unit is
				// grounded, Flying ends.
				if(Units[i].flycheck>=0.25f && Units[i].Trans.Grounded==true)
				{
					Units[i].flycheck=0;
					Units[i].Flying=false;
				}
				
				if(Units[i].HP>0 || Units[i].Flying==true || Units[i].Trans.Grounded==false)
				{	
					if(Units[i].Flying==true)
					{
						Units[i].flycheck+=delttime;
					}
					if(Units[i].AvoidCrowdTimer<=0)
					{
						if(Units[i].Path.Count>2 && Units[i].InputMove==false)
							{
							
						np=Units[i].Trans.Position+Units[i].MoveDirection.normalized*UnitGrid.us*2;
						gridtest2=UnitGrid.GetGridPosition(np);
						bool doit=false;
						// When the cell two steps ahead is crowded or damaging, try one random
						// cell within 8 cells. It must be open, not damaging and no farther from
						// Path[2], and it is followed for 1.5 s.
						if(UnitGrid.TheGrid[gridtest2].AllUnits.Count>4 || UnitGrid.TheGrid[gridtest2].DamageZone>0)
							{
								doit=true;
							}
						if(doit==true && UnitGrid.TheGrid[gridtest2].ObNear==false)
							{
								
							randr.x=prnd.Next(-1000,1000)/1000.0f;
							randr.z=prnd.Next(-1000,1000)/1000.0f;
							gridtest=UnitGrid.GetGridPosition(np+(randr*UnitGrid.us*8));
						if(gridtest!=Units[i].Trans.GridPoint && UnitGrid.TheGrid[gridtest].ObNear==false && 
							UnitGrid.TheGrid[gridtest].Occupied==false && 
							UnitGrid.TheGrid[gridtest].AllUnits.Count<=1 && UnitGrid.TheGrid[gridtest].DamageZone<=0 && Vector2.Distance(UnitGrid.TheGrid[gridtest].Position,UnitGrid.TheGrid[Units[i].Path[2]].Position)<=Vector2.Distance(UnitGrid.TheGrid[Units[i].Trans.GridPoint].Position,UnitGrid.TheGrid[Units[i].Path[2]].Position))
							{
								Units[i].AvoidCrowd=gridtest;
								Units[i].AvoidCrowdTimer=1.5f;
							}
							}
							}
					}
				// An AvoidCrowd target expires once its 1.5 timer has been counted down by
				// delttime.
				if(Units[i].AvoidCrowd!=0)
				{
					Units[i].AvoidCrowdTimer-=delttime;
					if(Units[i].AvoidCrowdTimer<=0)
						{
							Units[i].AvoidCrowd=0;
						}
				}
				
				// VisCounter resets to 3, so each unit's ray runs every third pass.
				Units[i].VisCounter--;
				if(Units[i].VisCounter<=0)
				{
				Units[i].VisCounter=3;
				if(Units[i].Enemy!=null)
				{
					// An enemy in the same cell or within 2 cell sizes (edst) counts as visible
					// without a ray.
					if(Units[i].Enemy.Trans.GridPoint!=Units[i].Trans.GridPoint && Units[i].edst>UnitGrid.us*2)
					{
					past=false;
						
					Units[i].CheckedVis=true;
					// Melee units are marked visible before marching, while ranged units keep
					// their earlier value until the ray decides.
					if(Units[i].MyMaster.Ranged==false)
					{
					Units[i].EnemyVisible=true;
					}
					CurrentRayPos.x=Units[i].Trans.Position.x;
					CurrentRayPos.z=Units[i].Trans.Position.z;
					CurrentRayPos.y=Units[i].Trans.Position.y+Units[i].MyMaster.CharacterHeight;
					GoalPos.x=Units[i].Enemy.Trans.Position.x;
					GoalPos.z=Units[i].Enemy.Trans.Position.z;
					GoalPos.y=Units[i].Enemy.Trans.Position.y;
					if(Units[i].Enemy.MyMaster!=null)
					{
					GoalPos.y+=Units[i].Enemy.MyMaster.CharacterHeight;
					}
					edr=(GoalPos-CurrentRayPos).normalized*UnitGrid.us;
					gtest=UnitGrid.GetGridPosition(CurrentRayPos);
					// The march stops as visible within 1.5 cells of GoalPos, or as hidden once
					// the ray dips below the current cell's ground plus boost. If VisionRange
					// steps run out first (20 steps reach 20 units when us is 1), EnemyVisible
					// keeps its earlier value.
					for(int j=0; j<Units[i].MyMaster.VisionRange; j++)
					{
						if(past==false)
						{
					CurrentRayPos+=edr;
					gtest=UnitGrid.GetGridPosition(CurrentRayPos);
						if(Units[i].Enemy!=null)
							{
						if(Vector3.Distance(CurrentRayPos,GoalPos)<UnitGrid.us*1.5f)
						{
							past=true;
							Units[i].EnemyVisible=true;
						}
							else if(CurrentRayPos.y<UnitGrid.TheGrid[gtest].GroundHeight+UnitGrid.TheGrid[gtest].GroundBoost)
							{
							Units[i].EnemyVisible=false;
							past=true;
							}
							}
						}
					}
					}
					else
					{
						Units[i].EnemyVisible=true;
					}
				}
				}
				}
			}
		MoveThreadFinished8=true;
		yield return new WaitForSeconds(0);
	}
	
	public int PathesSearched;
	public int PathesSearchedPass;
	public int NodesSearched;
	public int AverageNodesSearched;
	int totalnodes;
	int ncounter;
	public int HighestSingleSearch;
	public int lastunit=0;
	float timesince;
	public List<Vector3> SearchDebug;
	/// <summary>
	/// Floods outward from the target cell until it reaches the unit's LastClear cell, then walks
	/// back by lowest TDist to build Path. It runs only with NeedPath set, an enemy or an active
	/// goal, a non-zero LastClear, and a target more than 100 cells from either end of TheGrid.
	/// Each step costs 1 plus, leaving a cell that holds 4 or more units, the next cell's unit
	/// count, so crowds cost more.
	/// </summary>
	public void PathFind(int unit)
	{
		bool IsEnemy=false;
		bool Move=false;
		if(Units[unit].GoalLocation!=zero)
		{
		if(Units[unit].GotoLocation==true)
				{
					Move=true;
				}
		}
		if(Units[unit].Enemy!=null || Move==true)
		{
			IsEnemy=true;
		}
		int grid=Units[unit].LastClear;
		if(Units[unit].NeedPath==true)
		{
			if(IsEnemy==true && grid!=0)
			{
					HighestSingleSearch=0;
					
					Units[unit].NeedPath=false;
					pc++;
					PathesSearched++;
					// Each search uses a new SearchCounter stamp, so cells visited by earlier
					// searches need no reset. The stamp is a double: a float stops changing after
					// some tens of millions of searches.
					SCounter+=0.001f;
					bool foundpath=false;
					float dist=0;
					bool isset=false;
					int msg=1;
					int nm2=0;
					int nm3=0;
					Vector3 ep=zero;
					AStarCounter=0;
					ups.x=Units[unit].Trans.Position.x;
					ups.y=Units[unit].Trans.Position.z;
					int gp=0;
					if(Units[unit].GotoLocation==true && Units[unit].GoalLocation!=zero)
					{
					ep=Units[unit].GoalLocation;
					gp=UnitGrid.GetGridPosition(ep);
					}
					else
					{
					// Without an active goal, the search targets the enemy's last unoccupied cell.
					gp=Units[unit].Enemy.LastClear;
					}
					bool foundpath2=false;
					Vector2 hitpos=zero2;
					if(gp>100 && gp<UnitGrid.TheGrid.Length-100)
					{
					
					Units[unit].Path.Clear();
				
					// The 8 neighbours of the target start the flood with TDist 1.
					for(int I=0; I<8; I++)
					{
					UnitGrid.TheGrid[UnitGrid.TheGrid[gp].Connections[I]].TDist=1;
					AStarNext[AStarCounter]=UnitGrid.TheGrid[gp].Connections[I];
					AStarCounter++;
					UnitGrid.TheGrid[UnitGrid.TheGrid[gp].Connections[I]].SearchCounter=SCounter;
					}
					upsd.x=Units[unit].Trans.Position.x-UnitGrid.TheGrid[gp].Position.x;
					upsd.y=Units[unit].Trans.Position.z-UnitGrid.TheGrid[gp].Position.y;
					upsd=upsd.normalized;
					upsd*=UnitGrid.us*1.4f;
					// One ring per iteration. Once foundpath is set, later iterations skip
					// expansion.
					for(int i=0; i<MaxPathRange; i++)
					{
						int mlt=AStarCounter;
						System.Array.Copy(AStarNext,AStar,AStarCounter);
						AStarCounter=0;
						if(foundpath==false)
						{
							for(int j=0; j<mlt; j++)
							{
						// From an open cell the flood jumps straight to the cell 1.2 cells toward
						// the unit's cell, so open ground is crossed in direct strides. Cells near
						// obstacles (ObNear) expand all 8 neighbours instead.
						if(UnitGrid.TheGrid[AStar[j]].ObNear==false)
							{
								upsd.x=UnitGrid.TheGrid[grid].Position.x-UnitGrid.TheGrid[AStar[j]].Position.x;
								upsd.y=UnitGrid.TheGrid[grid].Position.y-UnitGrid.TheGrid[AStar[j]].Position.y;
								upsd=upsd.normalized*(UnitGrid.us*1.2f);
								ep.x=UnitGrid.TheGrid[AStar[j]].Position.x+upsd.x;
								ep.y=UnitGrid.TheGrid[AStar[j]].GroundHeight;
								ep.z=UnitGrid.TheGrid[AStar[j]].Position.y+upsd.y;
								int gg=UnitGrid.GetGridPosition(ep);
								
								if(UnitGrid.TheGrid[gg].Occupied==false && UnitGrid.TheGrid[gg].SearchCounter!=SCounter)
									{
								msg=1;
								nm2=0;
								nm3=0;
								if(UnitGrid.TheGrid[AStar[j]].AllUnits.Count>=4)
								{
									nm2=UnitGrid.TheGrid[gg].AllUnits.Count;
								}
								if(gg==grid)
								{
									foundpath=true;
								}
								UnitGrid.TheGrid[gg].TDist=UnitGrid.TheGrid[AStar[j]].TDist+msg+nm2+nm3;
								AStarNext[AStarCounter]=gg;
									AStarCounter++;
								UnitGrid.TheGrid[gg].SearchCounter=SCounter;
								// A portal's partner cell joins the same ring with TDist one
								// lower, so the walk back prefers going through the portal.
								if(UnitGrid.TheGrid[gg].port!=null)
									{
										if(UnitGrid.TheGrid[UnitGrid.TheGrid[gg].port.ConnectingPortal.GridPoint].SearchCounter!=SCounter)
											{
											UnitGrid.TheGrid[UnitGrid.TheGrid[gg].port.ConnectingPortal.GridPoint].TDist=UnitGrid.TheGrid[AStar[j]].TDist+msg+nm2+nm3-1;
											AStarNext[AStarCounter]=UnitGrid.TheGrid[gg].port.ConnectingPortal.GridPoint;
											AStarCounter++;
											UnitGrid.TheGrid[UnitGrid.TheGrid[gg].port.ConnectingPortal.GridPoint].SearchCounter=SCounter;
											}
									}

								NodesSearched++;
									}
							}
						if(UnitGrid.TheGrid[AStar[j]].ObNear==true)
							{
							for(int k=0; k<8; k++)
							{
							if(AStar[j]>0)
							{
								if(UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].SearchCounter!=SCounter && UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].Occupied==false)
								{
								msg=1;
								nm2=0;
								nm3=0;
								if(UnitGrid.TheGrid[AStar[j]].AllUnits.Count>=4)
								{
									nm2=UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].AllUnits.Count;
								}

								UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].TDist=UnitGrid.TheGrid[AStar[j]].TDist+msg+nm2+nm3;
								
								if(UnitGrid.TheGrid[AStar[j]].Connections[k]==grid)
								{
									foundpath=true;
								}
								AStarNext[AStarCounter]=UnitGrid.TheGrid[AStar[j]].Connections[k];
									AStarCounter++;
								UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].SearchCounter=SCounter;
								if(UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].port!=null)
									{
										if(UnitGrid.TheGrid[UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].port.ConnectingPortal.GridPoint].SearchCounter!=SCounter)
											{
											UnitGrid.TheGrid[UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].port.ConnectingPortal.GridPoint].TDist=UnitGrid.TheGrid[AStar[j]].TDist+msg+nm2+nm3-1;
											AStarNext[AStarCounter]=UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].port.ConnectingPortal.GridPoint;
										AStarCounter++;
											UnitGrid.TheGrid[UnitGrid.TheGrid[UnitGrid.TheGrid[AStar[j]].Connections[k]].port.ConnectingPortal.GridPoint].SearchCounter=SCounter;
											}
									}
								NodesSearched++;
								
								
								if(foundpath==true)
								{
								nm3++;
								}
								}
							}
							}
							}
							}
						}
					}
						if(foundpath==true)
								{
									// The walk back always moves to the neighbour (or portal
									// partner) this search reached with the lowest TDist, and
									// stops at the target or after MaxPathDraw steps.
									int io=0;
									Units[unit].Path.Clear();
									Units[unit].Path.Add(grid);
									Units[unit].TargetVisible=false;
									
									for(int x=0; x<MaxPathRange; x++)
									{
										// The walk back adds at most MaxPathDraw+1 cells and stops
										// at the target cell or at cell 0.
										if(io<=MaxPathDraw && Units[unit].Path.Count>0)
										{
										int tg=99999;
										int gh=Units[unit].Path[Units[unit].Path.Count-1];
										int xs=-1;
										int ggg=UnitGrid.TheGrid[gh].AllUnits.Count;
										float dgg=0;
										if(gh!=gp && gh>0)
										{
										for(int bb=0; bb<8; bb++)
											{
												if(UnitGrid.TheGrid[UnitGrid.TheGrid[gh].Connections[bb]].SearchCounter==SCounter)
													{
														if(UnitGrid.TheGrid[UnitGrid.TheGrid[gh].Connections[bb]].TDist<tg)
															{
																tg=UnitGrid.TheGrid[UnitGrid.TheGrid[gh].Connections[bb]].TDist;
																xs=UnitGrid.TheGrid[gh].Connections[bb];
															}
													}
											}
											if(UnitGrid.TheGrid[gh].port!=null)
												{
													if(UnitGrid.TheGrid[UnitGrid.TheGrid[gh].port.ConnectingPortal.GridPoint].SearchCounter==SCounter && UnitGrid.TheGrid[UnitGrid.TheGrid[gh].port.ConnectingPortal.GridPoint].TDist<tg)
													{
														tg=UnitGrid.TheGrid[UnitGrid.TheGrid[gh].port.ConnectingPortal.GridPoint].TDist;
														xs=UnitGrid.TheGrid[gh].port.ConnectingPortal.GridPoint;
													}
												}
										if(xs!=-1)
										{
											Units[unit].Path.Add(xs);
										io++;
									// While io is below MaxPathDraw, the second-to-last cell is
									// dropped unless it is near an obstacle or is a portal. Path
									// [grid] plus a becomes [a] on open ground, so open stretches
									// collapse and Path keeps corner and portal cells plus the
									// last cell reached.
									if(Units[unit].Path.Count>=2)
											{
												if(io<MaxPathDraw)
												{
													if(UnitGrid.TheGrid[Units[unit].Path[Units[unit].Path.Count-2]].ObNear==false)
													{
												if(UnitGrid.TheGrid[Units[unit].Path[Units[unit].Path.Count-2]].port==null)
													{
										Units[unit].Path.RemoveAt(Units[unit].Path.Count-2);
													}
													}
													}
										}
											}
										}
										}
									}
								}
					}
			}
		}
	}
	/// <summary>
	/// Blends the cell's height toward each neighbour less than 2 height units away, weighted by 1
	/// - min(1, horizontal distance/us). A neighbour 0.25us away at height 3, from a cell at 2,
	/// gives 2.75, and later neighbours blend on from there. BodyBoost blends over all 8 neighbours
	/// and is added on top. Cell 0 returns its raw height.
	/// </summary>
	private float GetGroundHeight(Vector3 RayPos,int GridPoint,int unit)
	{
		float yPosition=UnitGrid.TheGrid[GridPoint].GroundHeight;
			
		if(GridPoint!=0)
		{
		Units[unit].BodyBoost=UnitGrid.TheGrid[GridPoint].GroundBoost;
		for(int i=0; i<8; i++)
		{
			
			float mlt=Vector3.Distance(Units[unit].Trans.Position,new Vector3(UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].Position.x,Units[unit].Trans.Position.y,UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].Position.y))/UnitGrid.us;
			mlt=Mathf.Min(1,mlt);
			mlt=1-mlt;
			Units[unit].BodyBoost=Mathf.Lerp(Units[unit].BodyBoost,UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].GroundBoost,mlt);
			if(Mathf.Abs(UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].GroundHeight-yPosition)<2)
			{
				
				yPosition=Mathf.Lerp(yPosition,UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].GroundHeight,mlt);
			}
		}
		yPosition+=Units[unit].BodyBoost;
		Units[unit].Trans.GroundNorm=UnitGrid.TheGrid[GridPoint].GroundNorm;
		}
		
		return yPosition;
	}
	/// <summary>
	/// When the position maps to a new cell that is more than 2 higher than the current one, the
	/// unit is put back on the current cell's centre. Otherwise the footprint moves, LastClear
	/// updates if the new cell is not Occupied, LastGridPoint and GridPoint shift, and NeedPath is
	/// raised unless the unit is Surrounded away from obstacles.
	/// </summary>
	void CheckGridPoint(int unit)
	{
				int cell=Units[unit].ThreadedGrid;
				cell=UnitGrid.GetGridPosition(Units[unit].Trans.Position);
				if(Units[unit].Trans.GridPoint!=cell)
				{
				if(UnitGrid.TheGrid[cell].GroundHeight>UnitGrid.TheGrid[Units[unit].Trans.GridPoint].GroundHeight+2 && Units[unit].Trans.GridPoint!=0 && Units[unit].Trans.DeathOnLand==false)
				{
					Units[unit].Trans.Position.x=UnitGrid.TheGrid[Units[unit].Trans.GridPoint].Position.x;
					Units[unit].Trans.Position.y=UnitGrid.TheGrid[Units[unit].Trans.GridPoint].GroundHeight+UnitGrid.TheGrid[Units[unit].Trans.GridPoint].GroundBoost;
					Units[unit].Trans.Position.z=UnitGrid.TheGrid[Units[unit].Trans.GridPoint].Position.y;
			
				}
				else
				{
					if(Units[unit].Trans.GridPoint!=0)
					{
					UnoccupyPosition(Units[unit].Trans.GridPoint,Units[unit].Trans,Units[unit].MyMaster.GridSpaces);
					}
				
						OccupyPosition(cell,Units[unit].Trans,Units[unit].MyMaster.GridSpaces,Units[unit].MyMaster.ShowGSpace);
				
					if(UnitGrid.TheGrid[cell].Occupied==false)
						{
						Units[unit].LastClear=cell;
						}
					Units[unit].Trans.LastGridPoint=Units[unit].Trans.GridPoint;
					Units[unit].Trans.GridPoint=cell;
					if(Units[unit].Surrounded==false || UnitGrid.TheGrid[cell].ObNear==true)
					{
					Units[unit].NeedPath=true;
					
						if(Units[unit].Path.Count<=0)
						{
					// A pathless unit may copy the Path of a same-team unit in its cell whose own
					// Path has more than 1 cell, if their goals are within 10 of each other or it
					// has never copied one. The copy is a new list, so later edits stay separate.
					if(UnitGrid.TheGrid[Units[unit].Trans.GridPoint].AllUnits.Count>1)
					{
						for(int f1=0; f1<UnitGrid.TheGrid[Units[unit].Trans.GridPoint].AllUnits.Count; f1++)
						{
						if(Units[unit].Path.Count<=0 && UnitGrid.TheGrid[Units[unit].Trans.GridPoint].AllUnits[f1].Sold.Team==Units[unit].Team && UnitGrid.TheGrid[Units[unit].Trans.GridPoint].AllUnits[f1].Sold.Path.Count>1)
						{
						if(Vector3.Distance(UnitGrid.TheGrid[Units[unit].Trans.GridPoint].AllUnits[f1].Sold.GoalLocation,Units[unit].GoalLocation)<10 || Units[unit].GotStart==false)
						{
						Units[unit].Path=new List<int>(UnitGrid.TheGrid[Units[unit].Trans.GridPoint].AllUnits[f1].Sold.Path);
						Units[unit].GotStart=true;
						}
						
						}
						}
						
					}
					}
					}
					Units[unit].ProcessCounter=0;
				}
				}
	}
	/// <summary>
	/// When there are no waypoints and the unit is more than one cell from its slot, WayPoints[0]
	/// is set to the direction toward the slot. The cached RankPos is used unless it is zero.
	/// </summary>
	void GetUnitRankPos(int unit)
	{
		if(Units[unit].WayPoints.Count<=0)
		{
		Vector3 SquadPos=Units[unit].RankPos;
				if(Units[unit].RankPos==zero)
				{
		SquadPos=Units[unit].MyMaster.RankPosition[Units[unit].RankFront];
		SquadPos-=Units[unit].MyMaster.SquadRight*Units[unit].FrontRowDistance.x;
		SquadPos+=Units[unit].MyMaster.SquadForward*Units[unit].FrontRowDistance.y;
		SquadPos.y=Units[unit].Trans.Position.y;
		Vector2 pos2=UnitGrid.TheGrid[UnitGrid.GetGridPosition(SquadPos)].Position;
		SquadPos.x=pos2.x;
		SquadPos.z=pos2.y;
				}
		float dst=Units[unit].RankDst;
		if(dst>UnitGrid.us)
			{
		Vector3 dr=Vector3.Normalize(SquadPos-Units[unit].Trans.Position);
		GetTargetPos(unit,dr);
			}
		}
	}
	/// <summary>
	/// Keeps exactly one waypoint, overwriting WayPoints[0] when it exists.
	/// </summary>
	void GetTargetPos(int unit,Vector3 TargDr)
		{
		if(Units[unit].WayPoints.Count<=0)
		{
		Units[unit].WayPoints.Add(TargDr);
		}
		else
		{
			Units[unit].WayPoints[0]=TargDr;
		}
		}
		
		/// <summary>
		/// Adds Trans to AllUnits of each cell within GridSpread rings of GridSpot. 0 covers the
		/// one cell, 1 the 3×3 block, 2 the 5×5. Each ring extends from the cells added in the
		/// previous ring, and DoneSpread marks cells already gathered.
		/// </summary>
		public void OccupyPosition(int GridSpot,CharacterRenderer.CharacterTransform Trans,int GridSpread,bool DebugSpace)
		{
		// Loops 1 and 5 both call this and UnoccupyPosition: the lock keeps them from using the
		// shared gp list and the DoneSpread flags at once.
		lock(gp)
		{
		gp.Clear();
		gp.Add(UnitGrid.TheGrid[GridSpot]);
		int hf=0;
		for(int i=0; i<GridSpread; i++)
		{
			int xf=gp.Count;
			for(int n=hf; n<xf; n++)
			{
			for(int j=0; j<8; j++)
			{
				if(UnitGrid.TheGrid[gp[n].Connections[j]].DoneSpread==false)
				{
					gp.Add(UnitGrid.TheGrid[gp[n].Connections[j]]);
					UnitGrid.TheGrid[gp[n].Connections[j]].DoneSpread=true;
				}
			}
			}
			hf=xf;
		}
		for(int i=0; i<gp.Count; i++)
		{
			// DoneSpread is cleared on every gathered cell here, so the next call starts with
			// clear flags.
			gp[i].AllUnits.Add(Trans);
			gp[i].DoneSpread=false;
		}
		}
		}
		/// <summary>
		/// Mirrors OccupyPosition but removes Trans. It must get the same GridSpot and GridSpread
		/// that were used to occupy, or the unit stays listed in cells outside the smaller area.
		/// </summary>
		public void UnoccupyPosition(int GridSpot,CharacterRenderer.CharacterTransform Trans,int GridSpread)
		{
		lock(gp)
		{
		gp.Clear();
		gp.Add(UnitGrid.TheGrid[GridSpot]);
		int hf=0;
		for(int i=0; i<GridSpread; i++)
		{
			int xf=gp.Count;
			for(int n=hf; n<xf; n++)
			{
			for(int j=0; j<8; j++)
			{
				if(UnitGrid.TheGrid[gp[n].Connections[j]].DoneSpread==false)
				{
					gp.Add(UnitGrid.TheGrid[gp[n].Connections[j]]);
					UnitGrid.TheGrid[gp[n].Connections[j]].DoneSpread=true;
				}
			}
			}
			hf=xf;
		}
		for(int i=0; i<gp.Count; i++)
		{
			gp[i].AllUnits.Remove(Trans);
			gp[i].DoneSpread=false;
		}
		}
		}
		/// <summary>
		/// Throws every non-flying unit in BombedDudes away from DeathShockWave.BCenter, with 0.6
		/// added upward, at force 1000 plus 0..1399, and marks it bleeding. The queue is then
		/// emptied.
		/// </summary>
		void DoBomb()
		{
		Vector3 push=zero;
		if(BombedDudes.Count>0)
		{
		for(int i=0; i<BombedDudes.Count; i++)
			{
				if(BombedDudes[i]!=null)
				{
				if(BombedDudes[i].Sold.Flying==false)
				{
				push=(BombedDudes[i].Position-DeathShockWave.BCenter).normalized;
				push.y+=0.6f;
				BombedDudes[i].Sold.MyMaster.ApplyFlyForce(BombedDudes[i].Sold,push,1000+brnd.Next(0,1400));
				BombedDudes[i].Sold.BleedNow=true;
				}
				}
			}
		}
			BombedDudes.Clear();
		}
	/// <summary>
	/// Clears the shared Units list and ends the whole process through Environment.Exit, not just
	/// this component.
	/// </summary>
	void OnDestroy ()
	{
		Thread.ResetAbort();
		Units.Clear();
		Environment.Exit(Environment.ExitCode);
	}
	}
