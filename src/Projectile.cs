/*
 * Moves a bullet by hand each frame with drag and gravity, and checks the segment it just crossed
 * for hits: a physics raycast for scene objects and a MassProjectile ray for characters. Character
 * hits subtract damage, push the target and spawn blood. TeamHealth hits take distance falloff,
 * and other surfaces get an impact effect and a decal. A melee variant stays on the main camera
 * and tests a fixed range instead. The object is destroyed on a hit or after DestroyTime, or only
 * deactivated when DontDestroy is set.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Weapons/Bullet Projectile")]
public class Projectile : MonoBehaviour {
	 
   public GameObject BulletDecal;
   public GameObject Impact;
   public GameObject Blood;
   public bool DontDestroy;
   public int Indirect = 0;
   public float Radius = 0f;
   public bool NoDamage;
   public bool Melee = false;
	
	//Private variables:
		private float dtimer = 0;
		private float CurrentGrav = 0;
		public LayerMask Layers;
		bool stop;
		public int WeaponClass;
		float savespeed;
		Vector3 StartPos; 

		Vector3 force;
		Vector3 forw;
		Vector3 Last;
		public DestroyTime Smoke;
		public ParticleSystem Parts;
		
		float curgrav = 0;
		//Character RayCast Deal Damage
		public MassProjectile.RayHit SelectedDude;
		public static CharacterRenderer.CharacterTransform Dude;
		static float forcebuild = 0;
		int counter;
		#region main
		public int Team = -5;
		public int Damage = 10;
		public float Speed = 500f;
		public float Drag = .4f;
		public float MeleeRange = 2;
		public float GravitySpeed = 10f;
		public float TerminalVel = 200f;
		public float DestroyTime = .2f;
		public float DamageDis1 = 10;
		public float DamageDis2 = 40;
		public float DamageDis3 = 80;

		public float DamageRed1 = .9f;
		public float DamageRed2 = .7f;
		public float DamageRed3 = .6f;
		public float HitForce = 250f;

		#endregion

	void Start()
	{
		// Open in the editor (not playing), the bullet is left as it is.
		if (!Application.isPlaying) return;
		forw = transform.forward;
		// Speed is scaled once at start, so 500 becomes about 150 units per second.
		Speed /= 3.33f;
		savespeed = Speed;
		StartPos = transform.position;
		forw *= Speed;
		if (Melee)
		{
			// Melee hits are parented to the main camera so they move with the view.
			transform.position = Camera.main.transform.position;
			transform.parent = Camera.main.transform;
		}
	}

	void Update()
	{
		if (!Application.isPlaying) return;
		counter ++;
		if (!stop)
		{
		//Move Manually
		//Raycast
		Vector3 velocity = forw;
		velocity.y += curgrav;
			if (!Melee)
			{
				
				Last = transform.position;
				transform.position += velocity * Time.deltaTime;
				// Drag shrinks the velocity each frame; Drag 0.4 at 0.02 s per frame multiplies it
				// by 0.992.
				forw *= (1f - Drag * Time.deltaTime);
				if (forw.y >= -TerminalVel)
				{
					// Downward speed builds in curgrav, separate from forw, and is added on y each
					// frame.
					curgrav -= (GravitySpeed + Drag) * Time.deltaTime;
				}
			}
			RaycastHit h = new RaycastHit();
			Vector3 start = transform.position;
			// Ray length is one second's travel divided by UnitGrid.us; multiplied by deltaTime
			// below, it covers one frame's travel.
			float length = Vector3.Distance(start, start + velocity) * (1f / UnitGrid.us);
			if (!Melee)
			{
				// The ray starts from last frame's position so the whole step just moved is
				// tested.
				start -= velocity * Time.deltaTime;
				UnityEngine.Physics.Raycast(start, velocity, out h, length * Time.deltaTime, Layers);
				// The character ray starts four frames of travel back and runs four frames long,
				// so fast bullets do not skip past characters.
				int range = (int)(length * Time.deltaTime * 4);
				start = transform.position - velocity * Time.deltaTime * 4;
				SelectedDude = MassProjectile.RayCast(start, transform.forward, range, Dude, true);
				if (SelectedDude != null && SelectedDude.HitDude != null && SelectedDude.HitDude.Sold != null)
				{
					int damage = Damage;
					// A hit above the character's height divided by 1.15, measured from the ground
					// height of its grid cell, counts as a head shot and doubles the damage;
					// LastDamage still records the base value.
					if (SelectedDude.HitPoint.y - UnitGrid.TheGrid[SelectedDude.HitDude.GridPoint].GroundHeight > SelectedDude.HitDude.Sold.MyMaster.CharacterHeight / 1.15f)
					{
						damage *= 2;
					}
					PlayerControl.PlayerDamage += damage;
					SelectedDude.HitDude.Sold.HP -= damage;
					SelectedDude.HitDude.Sold.EnemyVisible = true;
					SelectedDude.HitDude.Sold.BleedNow = true;
					SelectedDude.HitDude.Sold.LastDamage = Damage;
					Vector3 force = transform.forward;
					force.y += .4f;
					if (!SelectedDude.HitDude.Sold.Flying)
					{
						SelectedDude.HitDude.Sold.MyMaster.ApplyFlyForce(SelectedDude.HitDude.Sold, force, HitForce / 4f);
					}
					GameObject Bloodobj = Instantiate(Blood, SelectedDude.HitPoint, transform.rotation);
					// Destroy takes effect at the end of the frame, so the rest of Update still
					// runs.
					Destroy(this.gameObject);
					if (SelectedDude.HitDude.Sold.HP <= 0)
					{
						PlayerControl.PlayerKill += 1;
						PlayerControl.KillName = SelectedDude.HitDude.Sold.MyMaster.DisplayedName;
					}
				}
			}
			else
			{
				Physics.Raycast(start, velocity, out h, MeleeRange, Layers);
				// Melee tests MeleeRange with the physics ray and twice that range with the
				// character ray.
				SelectedDude = MassProjectile.RayCast(start, transform.forward, (int)(MeleeRange * 2), Dude, true);
				if (SelectedDude != null && SelectedDude.HitDude != null && SelectedDude.HitDude.Sold != null)
				{
					PlayerControl.PlayerDamage += Damage;
					SelectedDude.HitDude.Sold.HP -= Damage;
					SelectedDude.HitDude.Sold.EnemyVisible = true;
					SelectedDude.HitDude.Sold.BleedNow = true;
					SelectedDude.HitDude.Sold.LastDamage = Damage;
					Vector3 force = transform.forward;
					force.y += .4f;
					SelectedDude.HitDude.Sold.MyMaster.ApplyFlyForce(SelectedDude.HitDude.Sold, force, HitForce / 4f);
					
					GameObject Bloodobj = Instantiate(Blood, SelectedDude.HitPoint, transform.rotation);

					if (SelectedDude.HitDude.Sold.HP <= 0)
					{
						GameObject gop = GameObject.FindGameObjectWithTag("Player");
						CharacterStats cp = gop.GetComponent<CharacterStats>();
					}
					Destroy(this.gameObject);
				}
			}
			if (h.transform)
				{
					TeamHealth th = (TeamHealth)h.transform.GetComponent("TeamHealth");
					if (th)
					{
						Vector3 bloodPos = h.point;
						bloodPos += h.normal * .25f;
						GameObject Bloodobj = Instantiate(Blood, bloodPos, transform.rotation);
						// Falloff by distance from the spawn point: each threshold overwrites the
						// last, so past DamageDis3 Damage becomes 60% of its prior value. The
						// target then takes that damage.
						float dis = Vector3.Distance(StartPos, h.point);
						float damnt = (float)Damage;
						if (dis >= DamageDis1 )
						{
							this.Damage = (int)(damnt * DamageRed1);
						}
						if (dis >= DamageDis2)
						{
							this.Damage = (int)(damnt * DamageRed2);
						}
						if (dis >= DamageDis3)
						{
							this.Damage = (int)(damnt * DamageRed3);
						}
						th.CurrentHealth -= this.Damage;

					}
					else
					{

						if (Impact)
						{
							Vector3 pos = h.point + h.normal * .1f;
							GameObject Iobj = Instantiate(Impact, pos, transform.rotation);
						}
						//Decal
						if (BulletDecal)
						{
							GameObject obj = Instantiate(BulletDecal, h.point, transform.rotation);
							// The decal sits 0.02 off the surface, faces out along the normal and
							// is parented to the hit object so it moves with it.
							Vector3 pos = h.point += h.normal * .02f;
							obj.transform.position = pos;
							obj.transform.rotation = Quaternion.FromToRotation(-Vector3.forward, h.normal);
							obj.transform.parent = h.transform;
						}
					}
				}
			dtimer += Time.deltaTime;
			// Past DestroyTime the bullet is removed, or only deactivated when DontDestroy is set;
			// its smoke is detached so it can linger.
			if (dtimer > DestroyTime)
			{
				if (DontDestroy == false)
				{
					Destroy(gameObject);
					if (Smoke)
					{
						Smoke.enabled = true;
						Smoke.transform.parent = null;
						Parts.Stop();
					}
				}
				else
				{
					gameObject.SetActiveRecursively(false);
				}
			}
			if (h.transform)
			{
				if (Smoke)
				{
					Smoke.enabled = true;
					Smoke.transform.parent = null;
					Parts.Stop();
				}
				Destroy(gameObject);
				stop = true;
			}

	 		//End of MOVE

		}//End of bool stop
	}
}
