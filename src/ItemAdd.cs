using UnityEngine;

public class ItemAdd : MonoBehaviour {
	public Transform Gunanim;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void AddAmmo()
	{
		AnimateGun a = (AnimateGun)Gunanim.GetComponent("AnimateGun");
		// Picks a random active weapon.
		int index = UnityEngine.Random.Range(0, a.ActiveWeapons.Count);
		index = a.ActiveWeapons[index];
		FPSWeapon w = (FPSWeapon)a.Weapons[index].GetComponent("FPSWeapon");


		//Add until weapon is full
		if (w.CurrentTotalAmmo < w.MaxAmmo)
		{
			w.CurrentTotalAmmo = w.MaxAmmo;
		}
		else
		{
			//Find next weapon and try that, then just do full for that weapon
			index = UnityEngine.Random.Range(0, a.ActiveWeapons.Count);
			index = a.ActiveWeapons[index];
			FPSWeapon w2 = (FPSWeapon)a.Weapons[index].GetComponent("FPSWeapon");
			if (w2.CurrentTotalAmmo < w2.MaxAmmo)
			{
				w2.CurrentTotalAmmo = w2.MaxAmmo;
			}
			else
			{
				//just fill this up
				index = UnityEngine.Random.Range(0, a.ActiveWeapons.Count);
				index = a.ActiveWeapons[index];
				FPSWeapon w3 = (FPSWeapon)a.Weapons[index].GetComponent("FPSWeapon");
				w3.CurrentTotalAmmo = w3.MaxAmmo;

			}

		}
			
	}
	
	public void AddHealthPack()
	{
	}
	
	public void AddGrenade()
	{

	}
}
