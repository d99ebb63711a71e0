/*
 * Declares the Soldier record and a static Sprites list alongside range and speed settings; Awake
 * and Update are empty, so nothing here reads or fills them. Soldier is plain per-unit state
 * covering movement, combat, pathing, visibility, damage and falling, linked to other soldiers and
 * to CharacterRenderer transforms.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager : MonoBehaviour {

	// Use this for initialization
	public float RunSpeed=2;
	public int SpritesPerFrame=100;
	public float LOD1Range=10;
	public float LOD2Range=10;
	public float SpriteRange=20;
	public bool MoveForward;
	public Transform Cam;
	public Transform army;
	/// <summary>
	/// Soldier is a class, so Enemy, EnemyForce and NextEnemy point at shared instances, and a
	/// change made through one link is seen by every holder.
	/// </summary>
	public class Soldier {
		/// <summary>
		/// Trans holds the unit's CharacterRenderer.CharacterTransform; Leader and the Enemies list
		/// use the same type.
		/// </summary>
		public CharacterRenderer.CharacterTransform Trans;
		public int HP;
        public bool BleedNow;
		public int LastDamage;
		public int Team;
        public Soldier Enemy;
        public Soldier EnemyForce;
		/// <summary>
		/// No field has an initializer, so in a new Soldier WayPoints, Enemies and Path start null
		/// and every number starts at zero.
		/// </summary>
		public List<Vector3> WayPoints;
		public float GroundHeight;
        public Vector2 FrontRowDistance;
		public int RankFront;
		public bool GoalReached;
		public int VisionCheck;
		public int LastClear;
		public int Rank;
		public bool DoDamage;
		public bool FireSound;
		public bool AttackIdle;
		public float ATTimer;
		public float IdleTime;
		public bool Block;
		public bool PlayDeath;
		public int CheckGround;
		public int CheckAvoid;
		public bool Attacking;
		public Vector3 MoveDirection;
		public Vector3 RotationDirection;
		public Vector3 LastDr;
		public Vector3 LastRotationDirection;
		public float CurrentSpeed;
		public List<CharacterRenderer.CharacterTransform> Enemies;
		public Vector3 AvoidDirection;
		public float DistanceTravel;
		public int ProcessCounter;
		public float FramesHeld;
		public float MuzzleTimer;
		public int FlashCounter;
		public float DialogTimer;
		public float CheerTimer;
		public Vector3 CollisionPoint;
		public float BodyBoost;
        public Vector3 DeadPosition;
        public bool InDeadPosition;
        public CompanyAI MyMaster;
        public int ThreadedGrid;
        public float edst;
        public Vector3 enemydr;
        public Quaternion nxt;
        public float mgn;
        public float spd;
        public float movenerf;
        public float spdtot;
        public bool Moving;
        public float DistanceFromGrid;
        public bool newgrid;
        public bool OccupyGrid;
        public bool GetRankPos;
        public Vector3 RankPos;
        public float RankDst;
        public Soldier NextEnemy;

        public List<int> Path;
        public bool NeedPath;
        public bool Surrounded;
        public int SurroundFactor;
        public bool InputMove;
        public Vector3 InputDirection;
        public bool PlayerBlock;
        public int viscount;
        public int pviscount;
        public bool TargetVisible;
        public CharacterRenderer.CharacterTransform Leader;
        public Vector3 GoalLocation;
        public bool Holdground;
        public bool FollowLeader;
		public float FollowDist;
        public bool GotoLocation;
        public bool GuardLocation;
        public bool ForceAttack;
        public bool PlayerSelected;
        public Vector3 MoveSave;
        public float FallDamageMeasure;
        public float damagetimer;
        public bool EnemyVisible;
        public bool CheckedVis;
        public bool GotStart;
        public int VisCounter;
        public bool stop;
        public int AvoidCrowd;
        public float AvoidCrowdTimer;
        public bool Flying;
        public float flycheck;
        public Vector3 Spin;
        public Vector3 SpinDirection;
        public float FallDamage;
        public float CurrentHeight;
        public bool DeathSound;
        public float hforce;
        public bool GenerateRandomSpin;
        public float GroundedTimer;
        public Vector3 StuckLoc;
		public float stucktim;
	}

	/// <summary>
	/// Static, so one list is shared by every SpriteManager; nothing in this class creates it, so
	/// it holds null until assigned.
	/// </summary>
	public static List<Soldier> Sprites;
	int diff;
	public int UnitCount;
	int counter;
	int last;
	float delt;
	CombineInstance[] com;
	MeshFilter[] meshs;
	bool getmeshes;

	void Awake () {

	}
	void Update () {

	}
}
