/*
 * Drives a melee AI unit. Each frame it refreshes a private copy of its team's enemy list from
 * TeamHealth.Teams and tests one enemy for sight. It then moves through reaction, charge, attack
 * and hunt states, which are held in Target and the Charge, Attack and Hunt flags. A Bot that is
 * hit can have its Target and Charge set directly by its attacker. On death it freezes its
 * rigidbody and disables its collider, and this happens only once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Bot : MonoBehaviour {
	public AudioSource source;
	public AudioClip[] SawSomething;
	public AudioClip[] ChargeEnemy;
	public AudioClip[] HuntEnemy;
	public float VisionRange=80;
	public float CalmVisionRange=10;//when not hunting someone
	public float VisionReactionTime=0.2f;
	public float ActionReactionTime=0.4f;
	public Transform Eye;
	public float HuntTime=15;
	public float HuntSayTime=6;
	public TeamHealth HP;

	public Animation CharacterToAnimate;
	public AnimationClip Walk;
	public AnimationClip Run;
	public AnimationClip Idle;
	public AnimationClip IdleAlert;
	public AnimationClip Hit;
	public AnimationClip Death;
	public AnimationClip[] Attacks;
	/// <summary>
	/// Random pause after each attack animation, between 0.5 and 1 times AttackSpeedWait; it is
	/// rolled when a swing starts.
	/// </summary>
	private float attackrandwait=0;

	public float RunSpeed=6;
	public float AttackRange=4;
	public int Damage=10;
	public float AttackSpeedAnimation=0.5f;
	public float AttackSpeedWait=1;

	public float WalkAnimSpeed=0.8f;
	public float IdleAnimSpeed=3;
	private float attacktimer=0;
	/// <summary>
	/// Set when a swing cycle ends and cleared once damage is applied, so each swing hurts at most
	/// once.
	/// </summary>
	private bool DealDamage;
	private float hsaytimer=0;

	private float htimer;
	private float vtimer;
	private float actiontimer;
	public LayerMask VisionLayers;
	private bool TargetVisible;
	public Transform Target;
	public List<TeamHealth.Unit> Enemys;
	public bool Charge;
	public bool Hunt;
	public bool Attack;
	/// <summary>
	/// Starts at a random value from 0 to 39, so bots spread their re-sorts across different
	/// frames.
	/// </summary>
	private int sortcount=0;
	/// <summary>
	/// Index in Enemys of the next enemy to test. It returns to 0 on a hit, so after a sort the
	/// nearest enemies are tried first.
	/// </summary>
	public int CurrentCheck;
	private float TargetDst;
	private bool PlayDeath;
	/// <summary>
	/// Vision checks begin once this passes 10. Because it is never reset, they then run every
	/// frame.
	/// </summary>
	private int enemycheck;
	private Rigidbody rigid;
	private Vector3 vel;
	void Start(){
		rigid=GetComponent<Rigidbody>();
		PlayDeath=true;
		sortcount=(int)(UnityEngine.Random.value*40);
		HP=gameObject.GetComponent<TeamHealth>();
		Enemys= new List<TeamHealth.Unit>();
		// Copying the team list lets this bot sort it by its own distance without reordering the
		// shared list.
		if (Enemys.Count!=TeamHealth.Teams[HP.MyTeam].EnemyUnits.Count) {
			Enemys.Clear ();
			for (int i = 0; i != TeamHealth.Teams [HP.MyTeam].EnemyUnits.Count; i++) {
				Enemys.Add (TeamHealth.Teams [HP.MyTeam].EnemyUnits [i]);
			}
		}
		// Sorts nearest first: enemies at 30 and 12 units end up as 12, then 30.
		Enemys.Sort((p1, p2) => Vector3.Distance(p1.UnitTransform.position,transform.position).CompareTo(Vector3.Distance(p2.UnitTransform.position,transform.position)));
	}
	void Update(){
		if (HP.CurrentHealth<=0 && PlayDeath) {
			rigid.isKinematic=true;
			rigid.useGravity=false;
			PlayDeath=false;
			// The speed argument is a duration, so the death clip plays over one second.
			CrossFadeAnimation(1,0.1f,Death);
			GetComponent<Collider>().enabled=false;
		}
		if(HP.CurrentHealth>0){
			// A count change means units joined or left the enemy list, so the local copy is
			// rebuilt and the scan starts again from its first entry; it is not re-sorted until
			// sortcount next reaches 50.
			if (Enemys.Count!=TeamHealth.Teams[HP.MyTeam].EnemyUnits.Count) {
				Enemys.Clear ();
				CurrentCheck=0;
				for (int i = 0; i != TeamHealth.Teams [HP.MyTeam].EnemyUnits.Count; i++) {
					Enemys.Add (TeamHealth.Teams [HP.MyTeam].EnemyUnits [i]);
				}
			}
			sortcount++;
			if (sortcount>=50 && Enemys.Count>0) {
				sortcount=0;
				Enemys.Sort((p1, p2) => Vector3.Distance(p1.UnitTransform.position,transform.position).CompareTo(Vector3.Distance(p2.UnitTransform.position,transform.position)));
			}

			if (Target) {
				TargetDst=Vector3.Distance(transform.position,Target.position);
			}
			enemycheck++;
			if (enemycheck>10 && Enemys.Count>0) {
				// One enemy is tested per frame in round-robin order, which spreads the raycasts
				// across frames.
				TargetVisible = VisibilityCheck(Enemys[CurrentCheck].UnitTransform);
				if (TargetVisible){
					Target=Enemys[CurrentCheck].UnitTransform;
					CurrentCheck=0;
				}
				// The current target is dropped only when its own turn in the scan finds it
				// hidden.
				if(Target && !TargetVisible && Enemys[CurrentCheck].UnitTransform==Target){
					Target=null;
				}
				if (!TargetVisible) {
					if (CurrentCheck<Enemys.Count-1) {
						CurrentCheck++;
					}
					else {
						CurrentCheck=0;
					}
				}
			}

			if(TargetVisible && !Target){
				actiontimer=0;
				vtimer+=Time.deltaTime;
				if (vtimer>=VisionReactionTime) {
					vtimer=0;
					if(source){
						source.clip=SawSomething[UnityEngine.Random.Range(0,SawSomething.Length)];
						source.Play();
					}
				}
			}
			else {
				vtimer=0;
			}
			if (!Target) {
				Charge=false;
				Attack=false;
			}
			// The target must be visible once ActionReactionTime has passed before a charge
			// starts. If it is hidden by then, the timer restarts.
			if(Target && !Charge && !Attack){
				actiontimer+=Time.deltaTime;
				if (actiontimer>=ActionReactionTime && TargetVisible){
					Charge=true;
					if(source){
						source.clip=ChargeEnemy[UnityEngine.Random.Range(0,ChargeEnemy.Length)];
						source.Play();
					}
				}
				if (actiontimer>ActionReactionTime && !TargetVisible){
					actiontimer=0;
				}
			}
			if (!Target) {
				Charge=false;
				Attack=false;
			}
			if( !Hunt && !Charge && !Attack){
				CrossFadeAnimation(IdleAnimSpeed,0.2f,Idle);
			}

				if(Charge && Target){
					MoveToTarget();
					Hunt=false;
					if(TargetVisible){
						// Attack starts inside 90% of AttackRange and charging resumes only beyond
						// the full range. With AttackRange 4, that means under 3.6 and over 4,
						// which stops the bot flickering between the two states.
						if(TargetDst<AttackRange-AttackRange*0.1f){
							Charge=false;
							Attack=true;
							// Starts the timer past the animation time, so the first cycle ends
							// almost at once and sets DealDamage.
							attacktimer=AttackSpeedAnimation+AttackSpeedWait*UnityEngine.Random.value*0.5f;
						}
					}
				}
				if (Attack && Target) {
					// Clears horizontal velocity but keeps vertical velocity, so gravity still
					// acts while the bot stands and swings.
					Vector3 velo=rigid.velocity;
					velo.x=0;
					velo.z=0;
					rigid.velocity=velo;
					transform.rotation=Quaternion.Slerp(transform.rotation,Quaternion.LookRotation(Target.position-transform.position),7*Time.deltaTime);
					if (TargetDst>AttackRange) {
						Charge=true;
						Attack=false;
					}
					// Example with AttackSpeedAnimation 0.5 and AttackSpeedWait 1: the swing
					// starts, damage lands after 0.25s, IdleAlert follows after 0.56s, and the
					// next swing comes 1.0 to 1.5s later.
					if (attacktimer==0) {
						attackrandwait=AttackSpeedWait*(0.5f+UnityEngine.Random.value*0.5f);

						int ind=UnityEngine.Random.Range(0,Attacks.Length);
						CrossFadeAnimation(AttackSpeedAnimation,0.05f,Attacks[ind]);
					}
					else if(attacktimer>AttackSpeedAnimation+0.06f){
						CrossFadeAnimation(IdleAnimSpeed,0.3f,IdleAlert);
					}

					if(attacktimer>AttackSpeedAnimation*0.5f && DealDamage){
					 
						TeamHealth hp=(TeamHealth)Target.GetComponent("TeamHealth");
						DealDamage=false;
						if(hp){
							hp.CurrentHealth-=Damage;
							Bot tb=(Bot)Target.GetComponent("Bot");
							// The struck bot fights back only when it is idle, with no target and
							// no active state.
							if(tb && !tb.Target && !tb.Charge && !tb.Attack && !tb.Hunt){
								tb.Target=transform;
								tb.Charge=true;
							}
						}
						if(hp.CurrentHealth<=0){
							Attack=false;
							Charge=false;
							Target=null;
						}
					}

					attacktimer+=Time.deltaTime;
					if (attacktimer>AttackSpeedAnimation+attackrandwait) {
						DealDamage=true;
						attacktimer=0;
					}
				}

				// While hunting, a HuntEnemy line plays every HuntSayTime seconds. After HuntTime
				// the hunt ends and the target is cleared.
				if(Hunt){
					htimer+=Time.deltaTime;
					if(hsaytimer<=0){
						if(source){
							source.clip=HuntEnemy[UnityEngine.Random.Range(0,HuntEnemy.Length)];
							source.Play();
						}
						hsaytimer=HuntSayTime;
					}
					if(htimer>HuntTime){
						Hunt=false;
						Target=null;
						htimer=0;
					}
					hsaytimer-=Time.deltaTime;
				}
		}
	}
	/// <summary>
	/// Returns true when the target is alive, no VisionLayers collider lies between the two eyes,
	/// and it is within VisionRange scaled by its ObjectVisibility (0.5 gives 40 units at the
	/// default). It must also be in front of this bot, unless the bot is charging.
	/// </summary>
	bool VisibilityCheck(Transform Targ){ 
		Bot thebot=(Bot)Targ.GetComponent("Bot");
		Vector3 targetEye=Targ.position;
		if (thebot && thebot.Eye) {
			targetEye=thebot.Eye.position;
		}
		bool dovis=false;
		TeamHealth hp=(TeamHealth)Targ.GetComponent("TeamHealth");
		if (hp.CurrentHealth>0) {
			Vector3 ownEye=transform.position;
			if (Eye) {
				ownEye=Eye.position;
			}
			float dist = Vector3.Distance (ownEye, targetEye);
			float vr=CalmVisionRange;
			vr=VisionRange;

			ObjectVisibility ovi=(ObjectVisibility)Targ.GetComponent("ObjectVisibility");
			if(ovi){
				vr*=ovi.Visibility;
			}
			RaycastHit hit = new RaycastHit();
			Physics.Linecast(targetEye, ownEye, out hit,VisionLayers);
			Vector3 dir = targetEye - ownEye; 
			dir=dir.normalized;
			float dt=Vector3.Dot(dir,transform.forward);
			if(Charge){//to kill what I have just harmed
				dt=1;
			}
			if (!hit.transform && dist<vr && dt>0) { 
				dovis=true;
			}
		}
		return dovis; 
	}
	/// <summary>
	/// Slerps toward the target at 7×deltaTime, strips pitch and roll so only yaw remains, pushes
	/// forward, and plays Run over WalkAnimSpeed seconds.
	/// </summary>
	void MoveToTarget(){
		transform.rotation=Quaternion.Slerp(transform.rotation,Quaternion.LookRotation(Target.position-transform.position),7*Time.deltaTime);
		Vector3 eul=transform.eulerAngles;
		eul.x=0;
		eul.z=0;
		transform.eulerAngles=eul;
		MoveFor();
		CrossFadeAnimation(WalkAnimSpeed,0.2f,this.Run);
	}
	/// <summary>
	/// The speed argument is seconds per playthrough: a 1.2s clip given 0.8 plays at 1.5×.
	/// </summary>
	void CrossFadeAnimation(float speed, float crosstime, AnimationClip clip){
		CharacterToAnimate.GetComponent<Animation>()[clip.name].speed=CharacterToAnimate.GetComponent<Animation>()[clip.name].length/speed;
		CharacterToAnimate.GetComponent<Animation>().CrossFade(clip.name,crosstime);
	}
	/// <summary>
	/// Clears pitch and roll after each physics step, which keeps the body upright.
	/// </summary>
	void FixedUpdate(){
		Vector3 eul=transform.eulerAngles;
		eul.x=0;
		eul.z=0;
		transform.eulerAngles=eul;
	}
	void MoveFor(){
		float dot=Vector3.Dot(rigid.velocity,transform.forward);
		// This works out to RunSpeed minus the current forward speed, so adding it sets the
		// forward speed to RunSpeed. At 2 forward with RunSpeed 6, it adds 4.
		dot=(1-dot/RunSpeed)*RunSpeed;
		rigid.velocity+=transform.forward*dot;
	}
}
