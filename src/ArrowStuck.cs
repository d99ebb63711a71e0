/*
 * Makes a fired projectile stick into what it hits. While its speed is above 0.5, each frame it
 * casts a short ray along its facing. On a hit it plays hitSound, pushes any Rigidbody it hit,
 * freezes itself at the hit point and parents itself to that object. With no hit it turns to face
 * its velocity. OnCollisionEnter sticks it the same way for fast contacts with anything not marked
 * as the player. Once stuck or slowed, it disables itself so Update stops.
 */
using UnityEngine;

public class ArrowStuck : MonoBehaviour {

	private RaycastHit hit;
	public AudioClip hitSound;
	public LayerMask layerMask;
	
	void Update () {

		if (GetComponent<Rigidbody>().velocity.magnitude > 0.5f) {
			CheckForObstacles ();
		} else {
			enabled = false;
		}
			
	}

	void CheckForObstacles() {

		float velocity = GetComponent<Rigidbody>().velocity.magnitude;
		// The ray reaches about as far as the arrow travels in 0.03 s: at speed 50 it checks 1.5
		// units ahead.
		float distance = velocity * 0.03f;
		
		if (Physics.Raycast(transform.position, transform.forward, out hit, distance, layerMask)) {

			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().clip = hitSound;
			GetComponent<AudioSource>().Play();
			
			// Add Force if Ridigbody is detected
			if (hit.transform.GetComponent<Rigidbody>()) {
				hit.transform.GetComponent<Rigidbody>().AddForce(transform.forward * (velocity * 10f));
			}

			// Deactive Boxcollider and Rigidbody, set new Parent
			GetComponent<BoxCollider>().enabled = false;
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
			transform.position = hit.point;
			transform.parent = hit.transform;

			enabled = false;
		
		} else {
		
			// rotate transform to face the flight direction
			Quaternion rot = transform.rotation;
			rot.SetLookRotation(GetComponent<Rigidbody>().velocity);
			transform.rotation = rot;
		
		}

	}

	void OnCollisionEnter(Collision collision) {
		
		// Ignore collisons with the Player and if velocity is to slow.
		if (GetComponent<Rigidbody>().velocity.magnitude > 5f && collision.transform.tag != "Player" && collision.transform.gameObject.layer != LayerMask.NameToLayer("Player")) {

			GetComponent<BoxCollider>().enabled = false;
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

			foreach (ContactPoint contact in collision.contacts) {
				transform.position = contact.point;
			}

			transform.parent = collision.transform;
			
			enabled = false;
		}
		
	}
	
}
