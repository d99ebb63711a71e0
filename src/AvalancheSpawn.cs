/*
 * Drops a batch of RockAmount rocks every AvalancheInterval seconds, 0.7 s apart, at random points
 * within RockOffset of this transform. Dust and sound start 2.7 s before the first rock, and 8 s
 * after the last one the dust stops looping.
 */
using UnityEngine;

public class AvalancheSpawn : MonoBehaviour {
	public GameObject Rock;
	public float AvalancheInterval=100;
	public int RockAmount=4;
	
	float atimer;
	float atimer2;
	int amountspawned;
	
	public Vector3 RockOffset;
	
	public ParticleSystem Dust;
	
	void Start () {
		Dust.loop=false;
		Dust.Stop();
		atimer2=0.7f;
	}
	bool StopAv;
	float sav;
	public AudioSource source;
	
	void Update () {
		atimer+=Time.deltaTime;
		
		if (atimer>AvalancheInterval-2.7f && Dust.isStopped){
			Dust.loop=true;
			Dust.Play();
			source.Play();
		}
		
		if (StopAv){
			sav+=Time.deltaTime;
			if (sav>8){
				Dust.loop=false;
				sav=0;
				StopAv=false;
			}
		}
		
		if (atimer>AvalancheInterval){
			atimer2-=Time.deltaTime;
			if (atimer2<=0){
				var pos=transform.position;
				pos.x+=RockOffset.x*Random.value;
				pos.z+=RockOffset.z*Random.value;
				var go=Instantiate(Rock,pos,transform.rotation);
				var rnd=(Random.value*0.5f)+0.5f;
				go.transform.localScale=new Vector3(go.transform.localScale.x*rnd,go.transform.localScale.y*rnd,go.transform.localScale.z*rnd);
				var cmp=go.transform.GetComponent<BoxObstacle>();
				
				// The obstacle range shrinks with the rock's 0.5 to 1 scale but stays at least 1:
				// GridRange 5 at scale 0.7 gives 3.
				cmp.GridRange=Mathf.Max(1,(int)(cmp.GridRange*rnd));
				
				atimer2=0.7f;
				amountspawned++;
				if (amountspawned>=RockAmount){
					amountspawned=0;
					atimer=0;
					atimer2=0.7f;
					StopAv=true;
				}
			}
		}
	}
}
