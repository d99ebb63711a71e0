/*
 * Slider callbacks that each copy the value of the Slider on this GameObject into one tuning field
 * of the LongbowShoot on player, so bow power, draw speed and shot delay can change at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIControls : MonoBehaviour {

	public Transform player;

	void SetMaxPower() {
	
		player.GetComponent<LongbowShoot>().maxPower = gameObject.GetComponent<Slider>().value;

	}

	void SetPowerMultiplier() {
	
		player.GetComponent<LongbowShoot>().powerMultiplier = gameObject.GetComponent<Slider>().value;

	}

	void SetMinPower() {

		player.GetComponent<LongbowShoot>().minPower = gameObject.GetComponent<Slider>().value;

	}
	
	void SetDrawSpeed() {
		
		player.GetComponent<LongbowShoot>().drawSpeed = gameObject.GetComponent<Slider>().value;

	}

	void SetTimeBetweenShots() {

		player.GetComponent<LongbowShoot>().timeBetweenShots = gameObject.GetComponent<Slider>().value;

	}

}
