/*
 * A pickup that removes itself after Life seconds, or on touching a collider that has ItemAdd,
 * which first gets one call for each enabled flag.
 */
using UnityEngine;

public class ItemPickup : MonoBehaviour {
	public bool Ammo;
	public bool Grenade;
	public bool Health;
	public float Life = 30;
	private float ltimer = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		ltimer += Time.deltaTime;
		if (ltimer >= Life)
		{
			Destroy(gameObject);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
			ItemAdd Add = (ItemAdd)other.transform.GetComponent("ItemAdd");
			if (Add)
			{
				if (Ammo == true)
				{
					Add.AddAmmo();
				}
				if (Grenade == true)
				{
					Add.AddGrenade();
				}
				if (Health == true)
				{
					Add.AddHealthPack();
				}
				Destroy(gameObject);
			}
	}
}
