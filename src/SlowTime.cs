/*
 * Eases the global time scale toward a slow-motion value or back to normal speed, and declares a
 * winner once only one team has units left. Update toggles slow motion on a key release or a UI
 * toggle change, then ramps Time.timeScale using unscaled time so the ramp runs in real seconds.
 * OnGUI sums each team's UnitsLeft from its CompanyAI entries, and Update's victory check reads
 * those sums. TeamCounter groups CompanyAI instances under a team id and name; TheBattleMaker
 * fills this list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SlowTime : MonoBehaviour {
	private bool halftime;
	public float TimeScale = 1;
	public float SlowMotion = 0.5f;
	private float goalscale = 1;
	public CrowdSounds CrowdS;
	public Text Victorious;
	public Toggle Active;
	private bool last;
	public Slider TimeScaler;
	public Text TimeValue;

	public List<TeamCounter> Teams;
	bool gamestarted;
	int vtimer;

	void Start(){
		gamestarted = false;
		CompanyAI.BattleOver = false;
		// The saved "tmscl" value restores the slider; SlowMotion is the default when nothing is
		// saved.
		TimeScaler.value = PlayerPrefs.GetFloat ("tmscl", SlowMotion);

		Time.timeScale = TimeScale;
	}

	void Update () {
	// A UI change makes Active.isOn differ from last, so both paths flip halftime and then resync
	// the toggle and last to the new state.
	if (Input.GetKeyUp (CustomControl.ToggleTime) || last != Active.isOn) {
		PlayerPrefs.SetFloat ("tmscl", TimeScaler.value);
			halftime = (!halftime);
			Active.isOn = halftime;
			last = Active.isOn;
		}
		if(PlayerControl.Posses){
			halftime = false;
		}

		// Rounded to two decimals for display: 0.456 becomes 46, then "0.46X".
		float timeval = Mathf.Round ((TimeScaler.value) * 100);
		TimeValue.text = "" + (timeval / 100)+"X";

		SlowMotion = TimeScaler.value;

		if(!CompanyAI.ChuckError){
		if (halftime) {

			if (Time.timeScale >SlowMotion) {
				// Changing by one unit per real second, 1 to 0.5 takes about half a second; the
				// clamp keeps it from overshooting SlowMotion.
				Time.timeScale -= Time.unscaledDeltaTime ;
				Time.timeScale = Mathf.Max (Time.timeScale, SlowMotion);
			} else {
			if (Time.timeScale < SlowMotion) {
				Time.timeScale += Time.unscaledDeltaTime;
				Time.timeScale = Mathf.Min (Time.timeScale, SlowMotion);
				}
			}
		} else {

			// When not slowed, the scale moves back toward 1 from either side and snaps to
			// goalscale once it crosses 1.
			if (Time.timeScale < 1) {
				Time.timeScale += Time.unscaledDeltaTime; 
					if (Time.timeScale >= 1) {
					Time.timeScale = goalscale;
					}
			}
			if (Time.timeScale > 1) {
				Time.timeScale -= Time.unscaledDeltaTime;
					if (Time.timeScale < 1) {
					Time.timeScale =goalscale;
					}
			}

		}

		int lastteam = -1;
		int teamsalive = 0;
			// The battle counts as started once the first AI of the first team has AttackNow;
			// until then teamsalive stays 0 and no winner is shown.
			if (Teams.Count > 0 && Teams [0].AI [0].AttackNow) {
				gamestarted = true;
			}

			vtimer++;

		// The victory check is skipped for the first ten frames after this object starts.
		if (vtimer > 10) {

			if (gamestarted) {
				for (int i = 0; i < Teams.Count; i++) {

					if (Teams [i].UnitsLeft > 0) {
						teamsalive++;
						lastteam = i;
					}

				}
			}

		// Exactly one team with units left shows the text once and sets the static BattleOver; any
		// other count hides it.
		if (teamsalive == 1) {
			if (!Victorious.gameObject.activeInHierarchy) {
				Victorious.gameObject.SetActive (true);
				Victorious.text = Teams [lastteam].TeamName + " Is Victorious!";
				if(Languages.SelectedLanguage == (int)LanguageSelect.Chinese){
					Victorious.text = Teams [lastteam].TeamName + " 获胜";
				}
						CompanyAI.BattleOver = true;
			}
		} else if (Victorious.gameObject.activeInHierarchy) {
			Victorious.gameObject.SetActive (false);
		}

		}
		}

	}

	void OnGUI(){
		if (!ExtendedFlycam.Loading) {
			GUI.skin.label.fontSize = 20;

			if (!InGameMenu.Cinimatic) {
				// Uses unscaled time so the FPS readout is not distorted by slow motion.
				GUI.Label (new Rect (0, 0, 350, 40), "FPS: " + (int)(1.0f / Time.unscaledDeltaTime));
			}

			int height = 100;

			for (int i = 0; i < Teams.Count; i++) {
				int ypos = height + (i * 30);
				int total = 0;
				int kills = 0;
				// Reset before summing, so the total reflects only the current UnitsLeft of each
				// CompanyAI.
				Teams [i].UnitsLeft = 0;
				for (int k = 0; k < Teams [i].AI.Count; k++) {
					
					Teams [i].UnitsLeft += Teams [i].AI [k].UnitsLeft;
					kills += Teams [i].AI [k].EnemiesKilled;
				}

				if (!InGameMenu.Cinimatic) {
					if (Languages.SelectedLanguage == (int)LanguageSelect.English) {
						GUI.Label (new Rect (0, ypos, 700, 40), Teams [i].TeamName + ": Remaining: " + Teams [i].UnitsLeft + ".  Enemies Killed: " + kills);
					}

					if (Languages.SelectedLanguage == (int)LanguageSelect.Chinese) {
						GUI.Label (new Rect (0, ypos, 700, 40), Teams [i].TeamName + ": 剩余: " + Teams [i].UnitsLeft + ".  歼灭敌军: " + kills);
					}
				}
				}
		}
	}

	void OnDestroy(){
		// Clears the static flag when this object is destroyed, as Start does when one begins.
		CompanyAI.BattleOver = false;
	}


	[System.Serializable]
	public class TeamCounter{
		public string TeamName;
		public List<CompanyAI> AI;
		public int TeamId;
		public int UnitsLeft;
	}

}
