/*
 * Keeps a static table of ten teams, each listing its own units and the units of every other team.
 * The first Awake builds the table; each instance wraps itself in a Unit and registers it through
 * AddUnitTeam, which Update calls again whenever MyTeam changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TeamHealth : MonoBehaviour {

	public int MaxHealth = 100;
	public int MyTeam = 1;
	public int CurrentHealth;
	public static bool initalized;
	int lastteam;
	public Unit myunit;
	public static List<Team> Teams;
	public List<Team> VisibleTeams;
	void Awake () {
		CurrentHealth = MaxHealth;
		lastteam = MyTeam;
		// The static flag means only the first instance builds the table; later ones reuse it.
		if (!initalized) {
			Teams = new List<Team> ();
			initalized = true;
		
		// A MyTeam outside 0 to 9 matches no index, so the unit ends up only in EnemyUnits lists.
		for (int i = 0; i < 10; i++) {
				Team T = new Team ();
				Teams.Add (T);

				if (Teams.Count == 1) {
					Teams [0].Units = new List<Unit> ();
					Teams [0].EnemyUnits = new List<Unit> ();
				}
				Teams [Teams.Count - 1].Units = new List<Unit> ();
				Teams [Teams.Count - 1].EnemyUnits = new List<Unit> ();
			}
		} 
		myunit = new Unit ();
		myunit.HP = this;
		myunit.UnitTransform = transform;
		AddUnitTeam ();
		VisibleTeams = new List<Team> ();

	}
	
	// Update is called once per frame
	void Update () {
		VisibleTeams = Teams;
		if (lastteam != MyTeam) {
			AddUnitTeam ();
		}
	}

	void AddUnitTeam(){

	 
			lastteam = MyTeam;

			for (int i = 0; i < Teams.Count; i++) {
				if (i == MyTeam) {
					// Removing from the opposite list moves the unit on a team change: from 1 to
					// 2, team 2 gains it in Units, team 1 in EnemyUnits.
					Teams [i].Units.Add (myunit);
					Teams [i].EnemyUnits.Remove (myunit);
				} else {
					Teams [i].EnemyUnits.Add (myunit);
					Teams [i].Units.Remove (myunit);
				}
			}
	 
	}

	[System.Serializable]
	public class Team{
	
		public bool Initalized;
		public int counter;
		public List<Unit> Units;
		public List<Unit> EnemyUnits;
	}

	[System.Serializable]
	public class Unit{

		public TeamHealth HP;
		public Transform UnitTransform;
	}
}
