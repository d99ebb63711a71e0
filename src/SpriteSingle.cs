using UnityEngine;

/// <summary>
/// Attaches one Soldier record to a game object.
/// </summary>
public class SpriteSingle : MonoBehaviour {

	// Use this for initialization
	public SpriteManager.Soldier Sold;
	void Start () {
	
	}
	

}
