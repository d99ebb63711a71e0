/*
 * Holds the player's health, experience, level and combat numbers. On Awake it hides the cursor
 * and publishes this transform and its CharacterPivot child in static fields, which LongbowShoot
 * reads. It also finds the FirstPersonCharacter child as mainCam.
 */
using UnityEngine;

public class CharacterStats : MonoBehaviour {
	
	public static Transform player;
	public static Transform character;
	public Transform mainCam;
	
	public Transform health;
	public int curHealth = 10;
	public int maxHealth = 10;

	public int curExp = 0;
	public int maxExp = 100;
	public int level = 1;

	public int attackDamage = 12;
	public int armorDefense = 7;

	void Awake() {
		
		// Hide Cursor
		Cursor.visible = false;
		
		player = transform;

		Transform[] playerParts = transform.GetComponentsInChildren<Transform>();
		foreach (Transform playerPart in playerParts) {
			
			Transform part = playerPart;
			
			if (part.name == "CharacterPivot") {
				
				character = part;
			
			} else if (part.name == "FirstPersonCharacter") {
				
				mainCam = part;
		
			}

		}
		
	}

}
