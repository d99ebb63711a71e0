/*
 * Runs a god-power blast. A trigger records the point under PlayerControl.PlayerLook, spawns sound
 * objects, flashes the sky on gi and, 0.4 s in, calls CreateDeathWave. Each frame every Wave in
 * Bombs grows ring by ring over UnitGrid cells, kills eligible units, scatters Dust and stamps
 * cells with its nuketest id so none is entered twice, until it passes MaxDistance. Start must run
 * before Update, since it creates Bombs and sets the dust factors.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeathShockWave : MonoBehaviour {

	public int TestRange = 100;
    public bool TestBomb = false;
	public float Speed = 200;

	public PartielRender Dust;
	public float DustAmount = 0.1f; //0 - dust what matches setting will never spawn, 1 - dust will always spawn. Changed automatically, don't mess with it
	public RenderGIPlane gi;
	public DayNightCycle dn;

	/// <summary>
	/// Shared by all instances; each instance's Start replaces it with a new empty list.
	/// </summary>
	public static List<Wave> Bombs;
	private float deltatime;

	private Quaternion rot;
	private Vector3 wpos;
	private Vector3 wpos2;


	public int WayCount;
	private int nuketest;

	private float ddiff;

	public GameObject ExplosionPrefab; // Spawned at the center of the wave
	public GameObject ExplosionSound; //Play a sound on the effect

	void Start() {
		ddiff = DustAmount;
		DustAmount = 1f - DustAmount;
		Bombs = new List<Wave>();
		rot = transform.rotation;
		// The stored fss timer is capped at 180, so after a restart at least 20 more seconds must
		// pass before the 200 threshold below is reached.
		fstart = Mathf.Min (PlayerPrefs.GetFloat ("fss", 0f), 180f);
	}

	private float flashdelay;
    private bool spawnnuke = false;
	private Vector3 npos;
	public Color SkyFlash;

	private Color skyhlast;
	private Color skytlast;

	private bool SpawnEx;
	private float lastmlt;
	private float crctimer;
	public static bool Fags;
	private float fstart;
	public int InventoryId;

	void Update() {

		// The whole of Update, including wave growth, runs only when FPS mode is off or Fags is
		// set.
		if (FPSActivation.FpsModeActive==false || Fags)
		{
			if(Fags)
			{
				fstart+=Time.deltaTime;
				PlayerPrefs.SetFloat("fss",fstart);
				if(fstart>=200f && InGameMenu.BattleStarted)
				{
					crctimer+=Time.deltaTime;
				}
			}


			if(InGameMenu.BattleStarted)
			{
				bool ckd=false;
				if(GodPowers.SelectedGodPower==InventoryId && Input.GetKeyUp(CustomControl.GodP))
				{
                    if (!CompanyAI.BattleOver)
                    {
                        ckd = true;

                    }
				}

				// While spawnnuke is true the 2.5 s flash is running, and new triggers are
				// ignored.
				if(ckd || crctimer>0.2f)
				{
					crctimer=0f;
                    if (!spawnnuke)
                    {
						npos=PlayerControl.PlayerLook;
						spawnnuke=true;
						SpawnEx = true;

						GameObject ssp;
						ssp = (GameObject)Instantiate(ExplosionSound,npos,transform.rotation);
						GameObject ssp2;
						ssp2 = (GameObject)Instantiate(ExplosionSound,npos,transform.rotation);
						GameObject ssp3;
						ssp3 = (GameObject)Instantiate(ExplosionSound,npos,transform.rotation);

                    }
				}
			}

			if(spawnnuke)
			{

                // On the first flash frame the sky colours and intensity are saved so the fade can
                // restore them.
                if (flashdelay == 0 && gi!=null)
                {

					skyhlast=gi.SkycolorHor;
					skytlast=gi.Skycolor;
					lastmlt=gi.SkyIntensity;

                }

				flashdelay += Time.deltaTime;

				if(gi!=null && dn!=null)
				{
					dn.enabled=false;


					// The wave is created only here, so it needs both gi and dn set.
					if(SpawnEx && flashdelay>0.4f)
					{
						CreateDeathWave(npos,TestRange);
						SpawnEx=false;
					}



					// 0 to 0.5 s lerps towards the flash (factor flashdelay*2), 0.5 to 1.5 s holds
					// it, and 1.5 to 2.5 s lerps back; at 2.0 s the factor is 0.5.
					if(flashdelay<0.5f)
					{
						gi.Skycolor = Color.Lerp(skytlast,SkyFlash*1.5f,flashdelay*2f);
						gi.SkycolorHor = Color.Lerp(skyhlast,SkyFlash*3f,flashdelay*2f);
						gi.SkyIntensity=(Mathf.Lerp(lastmlt,7,flashdelay*2));
					}
					else
					{
						if(flashdelay>1.5f)
						{
							gi.Skycolor = Color.Lerp(SkyFlash*1.5f,skytlast,(flashdelay-1.5f));
							gi.SkycolorHor = Color.Lerp(SkyFlash*3f,skyhlast,(flashdelay-1.5f));
							gi.SkyIntensity=(Mathf.Lerp(7,lastmlt,(flashdelay-1.5f)));

						}
					}
				}



				if(flashdelay>2.5f)
				{
					if(dn!=null) dn.enabled=true;
					flashdelay = 0f;
					spawnnuke=false;
				}
			}

			deltatime = Time.deltaTime;

			Vector3 pos = this.transform.position;
			Vector3 lpos=new Vector3(0,0,0);


			for (int i=0; i<Bombs.Count; i++) {
				// Once travel has reached 1, the whole rings taken last frame are taken off and the
				// fraction is carried on.
				if(Bombs[i].travel>=1f)
				{
					Bombs[i].travel-=(int)Bombs[i].travel;
				}
				// travel counts rings owed: with Speed 200 and a 0.016 s frame it rises by 3.2, so
				// 3 rings are stepped now and 0.2 carries over.
				Bombs[i].travel+=deltatime*Speed;

				int cnt=(int)Bombs[i].travel;

				// The dust chance falls as the wave spreads. With DustAmount 0.1 in the Inspector,
				// ddiff is 0.1 and DustAmount 0.9, so perc starts at 0.9 and reaches the 0.999 cap
				// at MaxDistance. Dust spawns only when Random.value exceeds perc, a 10% chance
				// per cell at first.
				float perc=Mathf.Min(0.999f,((float)Bombs[i].DistanceTraveled/(float)Bombs[i].MaxDistance)*ddiff + DustAmount);

				for(int j=0;j<cnt;j++)
				{
					Bombs[i].DistanceTraveled ++;

					for(int k=0;k<Bombs[i].Ways.Count;k++)
					{

						if(UnitGrid.TheGrid[Bombs[i].Ways[k]].AllUnits.Count>0)
						{
							for(int l=0;l<UnitGrid.TheGrid[Bombs[i].Ways[k]].AllUnits.Count;++l)
							{
								// Only living, non-flying units whose master is not NoCombat lose
								// 100000 HP and are queued in ThreadedMovement.BombedDudes.
								if(UnitGrid.TheGrid[Bombs[i].Ways[k]].AllUnits[l].Sold.HP>0
								   && !UnitGrid.TheGrid[Bombs[i].Ways[k]].AllUnits[l].Sold.Flying && !UnitGrid.TheGrid[Bombs[i].Ways[k]].AllUnits[l].Sold.MyMaster.NoCombat)
								{
									UnitGrid.TheGrid[Bombs[i].Ways[k]].AllUnits[l].Sold.HP-=100000;
									ThreadedMovement.BombedDudes.Add(UnitGrid.TheGrid[Bombs[i].Ways[k]].AllUnits[l]);
								}
							}
						}

						if(Random.value>perc)
						{
							wpos.x=UnitGrid.TheGrid[Bombs[i].Ways[k]].Position.x+(Random.value*4-2);
							wpos.z=UnitGrid.TheGrid[Bombs[i].Ways[k]].Position.y+(Random.value*4-2);
							wpos.y=UnitGrid.TheGrid[Bombs[i].Ways[k]].GroundHeight+UnitGrid.TheGrid[Bombs[i].Ways[k]].GroundBoost-Random.value*2;

							Dust.SpawnParticle(wpos,false,0,UnitGrid.TheGrid[Bombs[i].Ways[k]].GroundNorm,rot);
						}

						UnitGrid.TheGrid[Bombs[i].Ways[k]].nuketest=Bombs[i].nuketest;

						for(int l=0;l<UnitGrid.TheGrid[Bombs[i].Ways[k]].Connections.Length;l++)
						{
							if(UnitGrid.TheGrid[UnitGrid.TheGrid[Bombs[i].Ways[k]].Connections[l]].nuketest!=Bombs[i].nuketest)
							{
								wpos2.x=UnitGrid.TheGrid[UnitGrid.TheGrid[Bombs[i].Ways[k]].Connections[l]].Position.x;
								wpos2.z=UnitGrid.TheGrid[UnitGrid.TheGrid[Bombs[i].Ways[k]].Connections[l]].Position.y;
								wpos2.y=Bombs[i].CenterVector.y;


								// A neighbour joins the next ring only within
								// DistanceTraveled*UnitGrid.us of the centre, measured at centre
								// height, which keeps the front round. A neighbour left out is not
								// stamped and can join a later ring.
								if(Vector3.Distance(wpos2,Bombs[i].CenterVector)<=Bombs[i].DistanceTraveled*UnitGrid.us)
								{
									Bombs[i].NextWays.Add(UnitGrid.TheGrid[Bombs[i].Ways[k]].Connections[l]);
									UnitGrid.TheGrid[UnitGrid.TheGrid[Bombs[i].Ways[k]].Connections[l]].nuketest=Bombs[i].nuketest;
								}
							}
						}
					}

					WayCount=Bombs[i].NextWays.Count;

					// The next ring becomes the current one; each of its cells was stamped when
					// added, so it appears once.
					Bombs[i].Ways.Clear();

					for(int k=0;k<Bombs[i].NextWays.Count;k++)
					{
						Bombs[i].Ways.Add(Bombs[i].NextWays[k]);
					}

					Bombs[i].NextWays.Clear();
				}

				if(Bombs[i].DistanceTraveled > Bombs[i].MaxDistance) Bombs.RemoveAt(i);

			}
		}
	}

	public void CreateDeathWave(Vector3 StartPosition, int MaxDistance ) {

		// Each wave gets a fresh id, so cells stamped by older waves count as unvisited.
		nuketest++;

		Wave NewBomb = new Wave();
		NewBomb.nuketest = nuketest;
		NewBomb.Center = UnitGrid.GetGridPosition(StartPosition);
		BCenter=StartPosition;
		// The grid cell's Position.x and .y become world x and z, and its height is GroundHeight
		// plus GroundBoost.
		NewBomb.CenterVector=new Vector3(UnitGrid.TheGrid[NewBomb.Center].Position.x,UnitGrid.TheGrid[NewBomb.Center].GroundHeight+UnitGrid.TheGrid[NewBomb.Center].GroundBoost,UnitGrid.TheGrid[NewBomb.Center].Position.y);

		if(ExplosionPrefab!=null)
		{
			GameObject ssp;
			ssp = Instantiate(ExplosionPrefab,NewBomb.CenterVector,transform.rotation);
		}

		NewBomb.MaxDistance = MaxDistance;
		NewBomb.Ways = new List<int>();
		NewBomb.NextWays = new List<int>();
		NewBomb.Ways.Add(NewBomb.Center);

		Bombs.Add(NewBomb);
    }

	public static Vector3 BCenter;

	public class Wave {
		public List<int> Ways;
		public List<int> NextWays;

		public int DistanceTraveled;
		public int MaxDistance;
		public int Center;
		public Vector3 CenterVector;

		public float travel;
		public int nuketest;	// the id this wave stamps its cells with
	}

	void OnGUI() {

		if(Fags && fstart>=200f && InGameMenu.BattleStarted)
		{
			GUI.Label(new Rect(Screen.width/2-20, Screen.height/2+30, 600, 40), "YARRR!!  :D ");
		}
	}
}
