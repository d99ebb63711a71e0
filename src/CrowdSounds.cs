/*
 * Sets the volume, pitch and spatial blend of a set of looping crowd audio sources from counters
 * kept in public static fields. Each Update copies those statics into instance fields and zeroes
 * them. It then uses that snapshot to set the cheer, running and sword volumes, while the object
 * glides toward the mean position of the in-range units. Pitches are the values captured in Start
 * scaled by Time.timeScale, and spatial blend rises with Cam's distance beyond VolumeRadius. Start
 * must run first so the base pitches are recorded and every source starts silent.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowdSounds : MonoBehaviour {
	
	public Transform Cam;
	
	public AudioSource CheerMed;
	public AudioSource CheerLoud;
	public AudioSource CheerFight;	
	public AudioSource CheerFightSmall;
	
	public AudioSource Running;
	public AudioSource Swords;
	public AudioSource SwordsSmall;
	
	public float VolumeScale=1;
	public float VolumeRadius=100;
	public float RadiusFade=500;
	
	public float CheerFadeSpeed=1;
	public float MaxCheerVolume=1;
	public float MaxCheerLoudVolume=1;
	
	public float MaxSwordVolume=1;
	
	public float RunFadeSpeed=0.5f;
	public float SwordFadeSpeed=0.1f;
	
	/// <summary>
	/// These static flags are set from outside and copied into the lowercase instance fields each
	/// Update.
	/// </summary>
	public static bool CheeringMedium;
	public static bool CheeringLoud;
	public bool cheeringMedium;
	public bool cheeringLoud;
	
	/// <summary>
	/// Counts seconds of loud cheering. When it reaches 2, CheeringLoud is cleared, so a loud cheer
	/// lasts about two seconds unless it is set again. It resets to 0 whenever loud cheering is
	/// off.
	/// </summary>
	float loudcheertimer;
	
	public static bool CheeringFight;
	public static bool PlayRunning;
	public static bool PlaySwords;
	
	/// <summary>
	/// Update reads and zeroes UnitsFighting, UnitsRunning and UnitsTotal every frame, but reads
	/// UnitsInRange only when the averaging window closes.
	/// </summary>
	public static int UnitsFighting;
	public static int UnitsRunning;
	public static int UnitsTotal;
	public static float UnitsInRange;
	public int unitsFighting;
	public int unitsRunning;
	public int unitsTotal;
	public float unitsInRange;
	static public List<int> WalkingAmount; 
	public int MaxWalking = 10000;
	
	public float stereo;
	
	/// <summary>
	/// AveragePosition holds a sum, not a mean, and Update divides it by the in-range count.
	/// AverageTotal is compared against the unit count to decide when a full round of contributions
	/// has arrived, and AverageVolume is a summed volume.
	/// </summary>
	public static Vector3 AveragePosition;
	public static float AverageDistance;
	public static float AverageTotal;
	public static float AverageVolume;
	public Vector3 averagePosition;
	public float averageDistance;
	public float averageVolume;
	
	/// <summary>
	/// Base pitches recorded in Start. Update multiplies them by Time.timeScale, so a base of 1.0
	/// at timeScale 0.5 plays at 0.5.
	/// </summary>
	public float CheerMedp;
	public float CheerLoudp;
	public float CheerFightp;	
	public float CheerFightSmallp;
	
	public float Runningp;
	public float Swordsp;
	public float SwordsSmallp;
	
	public Vector3 LastPos;
	// Use this for initialization
	void Start () {
		UnitsFighting=0;
		UnitsRunning=0;
		UnitsTotal=0;
		UnitsInRange=0;
		// The pitches must be read here, before Update starts overwriting them with scaled values.
		CheerMedp=CheerMed.pitch;
		CheerLoudp=CheerLoud.pitch;
		CheerFightp=CheerFight.pitch;
		CheerFightSmallp=CheerFightSmall.pitch;
		
		Runningp=Running.pitch;
		Swordsp=Swords.pitch;
		SwordsSmallp=SwordsSmall.pitch;
		averagePosition=transform.position;
		
		CheerLoud.volume=0;
		CheerMed.volume=0;
		Running.volume=0;
		Swords.volume=0;
		SwordsSmall.volume=0;
		CheerFight.volume=0;
		CheerFightSmall.volume=0;
	}
	
	
	// Update is called once per frame
	void Update () {
	
		// If Cam moves more than 20 units in one frame, this object shifts by the same offset,
		// keeping its relative placement instead of gliding the whole way.
		if(Vector3.Distance(Cam.position,LastPos)>20){
			transform.position+=Cam.position-LastPos;
		}
		
		LastPos=Cam.position;
		float ts=Time.timeScale;
		
		CheerMed.pitch=CheerMedp*ts;
		CheerLoud.pitch=CheerLoudp*ts;
		CheerFight.pitch=CheerFightp*ts;
		CheerFightSmall.pitch=CheerFightSmallp*ts;
		
		Running.pitch=Runningp*ts;
		Swords.pitch=Swordsp*ts;
		SwordsSmall.pitch=SwordsSmallp*ts;
		
		// The averages close only once AverageTotal reaches the previous frame's unit count and
		// that count is above zero. Until then the sums keep accumulating across frames.
		if(AverageTotal>=unitsTotal&&unitsTotal>0){
			unitsInRange=UnitsInRange;
			UnitsInRange=0;
			// Dividing by the in-range count gives the mean position; with none in range the last
			// mean is kept.
			if(unitsInRange>0){
				averagePosition=AveragePosition/unitsInRange;
			}
			AverageTotal=0;
			
			AveragePosition=new Vector3(0,0,0);
			
			AverageDistance=0;
			
			averageVolume=AverageVolume;
			AverageVolume=0;
			
		}
		
		
		
		Debug.DrawLine(transform.position,averagePosition,Color.green);
		float dist=Vector3.Distance(transform.position,averagePosition);
		
		// vdist normalises the summed volume so that 2500 or more gives 1 and 1250 gives 0.5.
		// vcdist reaches 1 at 1000.
		float vdist=Mathf.Min(1, averageVolume/2500);
		float vcdist=Mathf.Min(1, averageVolume/1000);
		Vector3 desposition=averagePosition;
		desposition=Vector3.Lerp(desposition,Cam.position,vdist);
		desposition=averagePosition;
		
		float camDistFix=(1)*1;
		
		// Speed is 6 + 2·dist units per second, so at 10 units away it moves at 26 units per
		// second and large gaps close faster.
		transform.position=Vector3.MoveTowards(transform.position,desposition,(6+dist*2)*camDistFix*Time.deltaTime);
		
		
		// vheight is 1 when Cam is level with the target and falls to 0 at a 60-unit height
		// difference, going below zero past that. It only caps the running volume.
		float vheight=Mathf.Min(1f,1f-(Mathf.Abs(Cam.position.y-desposition.y)/60));
		
		float volume=(unitsTotal/3000*vdist);
		// The cheer cap is vdist + 0.1, ranging from 0.1 to 1.1, so cheers can reach a tenth of
		// their maximum even with no summed volume.
		volume=vdist+0.1f;
		
		stereo=0;
		
			
		
		float len=Vector3.Distance(Cam.position,transform.position);
		// Spatial blend is (distance beyond VolumeRadius ÷ RadiusFade) raised to 0.4 and capped at
		// 1. With the defaults and Cam 225 away, len is 125, 125 ÷ 500 is 0.25, and the blend is
		// 0.25^0.4 ≈ 0.57. Inside the radius the blend is 0.
		len=Mathf.Max(0,len-VolumeRadius);
		
		stereo=Mathf.Max(0,len/RadiusFade);
		stereo=Mathf.Min(1, Mathf.Pow(stereo,0.4f));
		
		CheerMed.spatialBlend=stereo;
		CheerLoud.spatialBlend=stereo;
		CheerFight.spatialBlend=stereo;
		// Doubled, so this source reaches a blend of 1 when the others are at 0.5.
		CheerFightSmall.spatialBlend=stereo*2;
		
		Running.spatialBlend=stereo;
		Swords.spatialBlend=stereo;
		
		cheeringLoud=CheeringLoud;
		cheeringMedium=CheeringMedium;
		
		unitsFighting=UnitsFighting;
		unitsRunning=UnitsRunning;
		// This scales by the summed volume over last frame's total, so the running count is
		// weighted by closeness to the listener; with a total of zero none is heard.
		unitsRunning=unitsTotal>0?(int)(unitsRunning*(averageVolume/unitsTotal)):0;
		unitsTotal=UnitsTotal;
		
		// Zeroing the statics makes each snapshot a single frame's count, and anything added after
		// this point counts toward the next frame.
		UnitsFighting=0;
		UnitsRunning=0;
		UnitsTotal=0;
		
		// Running plays only above 10 weighted runners. Its volume is runners ÷ 500, capped by
		// 0.6·VolumeScale·vdist·vheight, so 250 runners give 0.5 unless the cap is lower.
		// Otherwise it fades by RunFadeSpeed per second.
		if(unitsRunning>10){
			float running =(float)unitsRunning/500;
			Running.volume=Mathf.Min(0.6f*VolumeScale*vdist*vheight,running);
		}else{
			Running.volume=Mathf.Max(0,Running.volume-RunFadeSpeed*Time.deltaTime);
		}
		
		// Above 10 fighters, Swords rises with the count and reaches 1 at 400, while SwordsSmall
		// is 1 − n/20. That gives 0.45 at 11 fighters and silence at 20 or more, so the small
		// layer hands over to the large one.
		if(unitsFighting>10){
			float swords =Mathf.Min(1,unitsFighting/400f);
			Swords.volume=Mathf.Min(MaxSwordVolume*VolumeScale*vdist,swords);
			
			float swordsSmall =Mathf.Min(1,unitsFighting/20f);
			SwordsSmall.volume=Mathf.Min(MaxSwordVolume*VolumeScale,1-swordsSmall);
		}else{
			Swords.volume=Mathf.Max(0,Swords.volume-SwordFadeSpeed*Time.deltaTime);
			SwordsSmall.volume=Mathf.Max(0,SwordsSmall.volume-SwordFadeSpeed*Time.deltaTime);
		}
		
		
		
		
		
		// The loud cheer rises at 2 per second toward its cap while the medium cheer fades. The
		// fight cheers are not touched in this branch and keep their volumes.
		if(CheeringLoud){
			
			CheerLoud.volume=Mathf.Min(MaxCheerLoudVolume*VolumeScale*volume,CheerLoud.volume+2*Time.deltaTime);
			
			CheerMed.volume=Mathf.Max(0,CheerMed.volume-(CheerFadeSpeed)*Time.deltaTime);
			
			loudcheertimer+=Time.deltaTime;
			if(loudcheertimer>=2){
				CheeringLoud=false;
			}
		}else{
			loudcheertimer=0;
			if(CheeringMedium){
				CheerLoud.volume=Mathf.Max(0,CheerLoud.volume-(CheerFadeSpeed*0.5f)*Time.deltaTime);
				CheerMed.volume=Mathf.Min(MaxCheerVolume*VolumeScale*volume,CheerMed.volume+(CheerFadeSpeed*1)*Time.deltaTime);
			}else{
				CheerLoud.volume=Mathf.Max(0,CheerLoud.volume-(CheerFadeSpeed*1)*Time.deltaTime);
				CheerMed.volume=Mathf.Max(0,CheerMed.volume-(CheerFadeSpeed)*Time.deltaTime);
			}
			
			// The fight cheer needs both the flag and at least 600 units in the snapshot. The
			// small layer is capped by vcdist and half the cheer cap, and it fades slowly at 0.24
			// of CheerFadeSpeed.
			if(CheeringFight&&unitsTotal>=600){
				CheerFight.volume=Mathf.Min(MaxCheerVolume*VolumeScale*volume,CheerFight.volume+2*Time.deltaTime);
				
				CheerFightSmall.volume=Mathf.Min(MaxCheerVolume*vcdist*VolumeScale*0.5f,CheerFightSmall.volume+(CheerFadeSpeed*0.5f)*Time.deltaTime);
			}else{
				CheerFight.volume=Mathf.Max(0,CheerFight.volume-(CheerFadeSpeed*1)*Time.deltaTime);
				
				CheerFightSmall.volume=Mathf.Max(0,CheerFightSmall.volume-(CheerFadeSpeed*0.24f)*Time.deltaTime);
			}
		}
	}
	

}
