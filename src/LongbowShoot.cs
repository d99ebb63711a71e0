/*
 * Drives a first-person bow. Holding the left mouse button plays the draw clip, and releasing
 * scales power by how far the draw got. The shot then either fires a projectile or plays the draw
 * backwards. Animation steps are chained through timer and newAction: each step sets a delay and
 * the name of the next method, and Update counts down and invokes that method by name. arrowReady
 * gates drawing until BowReady has run, and canShoot gates release until a draw has started. It
 * reads the camera and character pivot from CharacterStats.
 */
using UnityEngine;

public class LongbowShoot : MonoBehaviour {
		
	public Transform longbow;
	public Transform weaponHold;
	public Transform arrowSpawn;
	public Transform projectile;
	public AudioClip drawSound;
	public AudioClip shootSound;

	[Range(1f, 6f)] public float maxPower = 5f;
	[Range(500, 2000)] public float powerMultiplier = 2000f;
	[Range(0.1f, 1f)] public float minPower = 0.5f;
	[Range(0.1f, 3f)] public float drawSpeed = 0.5f;
	public float timeBetweenShots = 0.5f;

	/// <summary>
	/// Shot strength from 0 up to maxPower, set on release and cleared by BowReady.
	/// </summary>
	private float power = 0f;
	
	public bool destroyArrows = false;
	public float destroyTime = 10f;
	public bool arrowSpawnFromCamera = false;
	public bool arrowSpawnForward = true;
	public LayerMask layerMask;

	private float timer = 0f;
	/// <summary>
	/// Name of the method Update invokes when timer reaches zero; an empty string means nothing is
	/// pending.
	/// </summary>
	private string newAction = "";
	
	private bool arrowReady = false;	
	private bool canShoot = false;

	void Start () {
		
		BowReady();
	
	}

	void Update () {

		// True on every held frame, but isPlaying keeps it from restarting while the draw or aim
		// clip runs, and arrowReady blocks it until BowReady reloads.
		if (Input.GetMouseButton(0) && !longbow.GetComponent<Animation>().isPlaying && arrowReady) {

			longbow.GetComponent<AudioSource>().Stop();
			longbow.GetComponent<AudioSource>().clip = drawSound;
			longbow.GetComponent<AudioSource>().volume = 1f;
			longbow.GetComponent<AudioSource>().Play();
			
			longbow.GetComponent<Animation>().Play("Bow_draw");
			longbow.GetComponent<Animation>()["Bow_draw"].speed = drawSpeed;
			longbow.GetComponent<Animation>()["Bow_draw"].wrapMode = WrapMode.Once;

			if (drawSpeed > 1f) {
				
				// BowAim runs when the draw clip ends: with a 2 s clip, drawSpeed 2 gives 1 s and
				// drawSpeed 0.5 gives 4 s.
				timer = longbow.GetComponent<Animation>()["Bow_draw"].length / drawSpeed;
				
			} else {
				
				timer = longbow.GetComponent<Animation>()["Bow_draw"].length / drawSpeed;
				
			}

			// When the draw finishes, the looping aim pose takes over.
			newAction = "BowAim";

			canShoot = true;

		}
		
		if (Input.GetMouseButtonUp(0) && canShoot) {
			
			// Get time where animation has stopped so that it can be played backwards from that point 
			float animationTime = longbow.GetComponent<Animation>()["Bow_draw"].time / longbow.GetComponent<Animation>()["Bow_draw"].length;
			float startTime = 1f * animationTime;

			longbow.GetComponent<AudioSource>().Stop();
			longbow.GetComponent<AudioSource>().time = 0.2f;
			longbow.GetComponent<AudioSource>().clip = shootSound;

			if (animationTime == 0) {

				longbow.GetComponent<AudioSource>().volume = 1f;
				power = maxPower;

			} else {
				
				longbow.GetComponent<AudioSource>().volume = 1f * animationTime;
				power = maxPower * animationTime;

			}
			
			// Determine if power reaches the minimum and then play animation
			if (power >= (maxPower * minPower)) {

				longbow.GetComponent<AudioSource>().Play();
				
				longbow.GetComponent<Animation>().Play("Bow_shoot");
				longbow.GetComponent<Animation>()["Bow_shoot"].speed = 2f;
				longbow.GetComponent<Animation>()["Bow_shoot"].time = startTime;
				longbow.GetComponent<Animation>()["Bow_shoot"].wrapMode = WrapMode.Once;
				
				// Bow_shoot plays at speed 2, so it lasts half its length; then timeBetweenShots
				// is added. A 1 s clip with the 0.5 default gives 1 s before BowReady.
				timer = (longbow.GetComponent<Animation>()["Bow_shoot"].length / 2f) + timeBetweenShots;
				
				newAction = "BowReady";
				
				// Hides the nocked arrow model while the fired copy flies; BowReady shows it
				// again.
				arrowSpawn.transform.GetComponent<Renderer>().enabled = false;

				Transform instArrow;
				
				// Each spawn option places the arrow 1 unit ahead of its origin along that
				// origin's forward: from the camera, or from arrowSpawn with the camera's rotation
				// or with its own.
				if (arrowSpawnFromCamera) {
					
					instArrow = Instantiate(projectile, base.GetComponent<CharacterStats>().mainCam.position + (1f * base.GetComponent<CharacterStats>().mainCam.forward), base.GetComponent<CharacterStats>().mainCam.rotation);
					
				} else if (arrowSpawnForward) {
						
					instArrow = Instantiate(projectile, arrowSpawn.transform.position + (1f * arrowSpawn.transform.forward), base.GetComponent<CharacterStats>().mainCam.rotation);
					
				} else {
					
					instArrow = Instantiate(projectile, arrowSpawn.transform.position + (1f * arrowSpawn.transform.forward), arrowSpawn.transform.rotation);
						
				}
					
				RaycastHit hit;
				
				// Turn arrow toward screen center point
				if (Physics.Raycast(base.GetComponent<CharacterStats>().mainCam.transform.position, base.GetComponent<CharacterStats>().mainCam.transform.forward, out hit, Mathf.Infinity, layerMask)) {
					
					instArrow.transform.LookAt(hit.point);
					
				}
				
				// Force is power times powerMultiplier, e.g. power 5 at 2000 pushes with 10000 along
				// the arrow.
				instArrow.transform.GetComponent<Rigidbody>().AddForce(instArrow.transform.forward * power * powerMultiplier);
				
				if (destroyArrows) {
					
					Destroy(instArrow.gameObject, destroyTime);
					
				}
				
				// Clearing both flags blocks another draw or release until the timer runs
				// BowReady.
				arrowReady = false;
				canShoot = false;
			
			} else {

				// Too weak to fire: the draw plays backwards at double speed and the pending
				// BowAim is cancelled. arrowReady stays true, so the same arrow can be drawn
				// again.
				longbow.GetComponent<Animation>().Play("Bow_draw");
				longbow.GetComponent<Animation>()["Bow_draw"].speed = -2f;
				longbow.GetComponent<Animation>()["Bow_shoot"].time = startTime;
				longbow.GetComponent<Animation>()["Bow_draw"].wrapMode = WrapMode.Once;
				
				canShoot = false;
				
				timer = 0f;
				newAction = "";
				
			}

		}
		
		// Counts down by frame time; when it crosses zero, the pending method is invoked by name
		// and cleared so it runs once.
		if (timer > 0f) {
			
			timer -= 1f * Time.deltaTime;
			
			if (timer <= 0f && newAction != "") {
				
				Invoke(newAction, 0f);
				newAction = "";
				
			}
			
		}

		// Turn the character toward the camera direction
		if (CharacterStats.character.rotation != transform.GetComponent<CharacterStats>().mainCam.rotation) {

			// RotateTowards turns at most 10 degrees per call, so the turn rate depends on the
			// frame rate.
			CharacterStats.character.rotation = Quaternion.RotateTowards(CharacterStats.character.rotation, transform.GetComponent<CharacterStats>().mainCam.rotation, 10f);

		}
		
	}

	/// <summary>
	/// Called from Start and by the timer after a shot. The ready clip plays at speed 2, so BowIdle
	/// is scheduled after half its length.
	/// </summary>
	void BowReady() {
		
		longbow.GetComponent<Animation>().Play("Bow_ready");
		longbow.GetComponent<Animation>()["Bow_ready"].speed = 2f;
		longbow.GetComponent<Animation>()["Bow_ready"].wrapMode = WrapMode.Once;
		
		arrowSpawn.transform.GetComponent<MeshRenderer>().enabled = true;

		power = 0f;
		
		timer = longbow.GetComponent<Animation>()["Bow_ready"].length / 2f;
		newAction = "BowIdle";
		
		arrowReady = true;
		
	}

	/// <summary>
	/// CrossFade blends into the looping aim pose instead of cutting to it.
	/// </summary>
	void BowAim() {
		
		longbow.GetComponent<Animation>().CrossFade("Bow_aim");
		longbow.GetComponent<Animation>()["Bow_aim"].speed = 1f;
		longbow.GetComponent<Animation>()["Bow_aim"].wrapMode = WrapMode.Loop;

	}

	void BowIdle() {
		
		longbow.GetComponent<Animation>().CrossFade("Bow_idle");
		longbow.GetComponent<Animation>()["Bow_idle"].speed = 1f;
		longbow.GetComponent<Animation>()["Bow_idle"].wrapMode = WrapMode.Once;

	}

}
