/*
 * Automatically lowers the global AudioListener volume when the loudest output sample reaches
 * Goal, and raises it back toward Goal when the output is quieter. Each frame Update calls GetRMS,
 * which reads Resolution samples from output channels 0 and 1 and returns the largest absolute
 * sample; as a side effect it sets urgency, which Update uses to speed up the reduction. Start
 * takes Goal from the saved "vol" preference and the music volume from "vol2".
 */
using UnityEngine;

public class AudioLimit : MonoBehaviour {


	public int Resolution = 2048;
	public float Volume = 1;
	public float Goal = 0.1f;
	public bool FindPeaks;
	public float ReactSpeed = 2;
	public float MaxVolume = 2;
	public float urgency;
	float[] samples;
	float[] samples2;
	public float AverageVolume;
	public float CurrentVolume;
	public float Reduction;
	public AudioSource music;
	// Use this for initialization
	void Start () {
		// Goal is both the loudness threshold and the volume ceiling in Update, so a saved "vol"
		// of 1 gives 0.8 for both.
		Goal =  PlayerPrefs.GetFloat ("vol", 1) * 0.8f;
		if(music){
		music.volume = 	PlayerPrefs.GetFloat ("vol2", 0.7f);
		}
	}
	
	// Update is called once per frame
	void Update () {

		AverageVolume = GetRMS ();

		if (AverageVolume >= Goal) {
			// The cut is proportional to the current volume, so the volume falls geometrically;
			// the urgency factor is capped at 4. Example: ReactSpeed 2, volume 0.8, urgency 0.5,
			// deltaTime 0.02 gives a cut of 2*0.8*1.5*0.02 = 0.048.
			AudioListener.volume -= ReactSpeed * AudioListener.volume *Mathf.Min(4,(urgency +1))* Time.deltaTime;

		
		} else {
			// Recovery is linear, ReactSpeed units per second, and is then clamped to Goal.
			AudioListener.volume += ReactSpeed * Time.deltaTime;

			if (AudioListener.volume > Goal) {
				AudioListener.volume = Goal;
			}
		}

		CurrentVolume = AudioListener.volume;
		Reduction = AudioListener.volume	- Goal;

	}

	float GetRMS()
	{
		// Reset on every call, so urgency counts only this frame's samples; 30 samples at or above
		// Goal give 3.0, a factor of 4 in Update.
		urgency = 0;
		samples = new float[Resolution];
		AudioListener.GetOutputData(samples, 0);

		float value = 0;

		for (int i=0; i<samples.Length; i++) {

			float vol = Mathf.Abs (samples [i]);

			if(vol>= Goal){
				urgency+=0.1f;
			}
			 value = Mathf.Max (value, vol);
		}


		// Channel 1 reuses the same buffer and adds to the same value and urgency, so the result
		// is the peak of both channels.
		AudioListener.GetOutputData(samples, 1);


		for (int i=0; i<samples.Length; i++) {
			float vol = Mathf.Abs (samples [i]);

			if(vol>= Goal){
				urgency+=0.1f;
			}
			value = Mathf.Max (value, vol);
		}

		return value;
	}


	float GetPeak(){
		samples = new float[Resolution];
		AudioListener.GetOutputData(samples, 0);

		float Output1 = 0;

		for (int i=0; i<samples.Length; i++) {

			Output1 = Mathf.Max(Output1, samples[i]);

		}

		samples2 = new float[Resolution];
		AudioListener.GetOutputData(samples2, 1);


		float Output2 = 0;

		for (int i=0; i<samples2.Length; i++) {

			Output2 = Mathf.Max(Output2, samples2[i]);
		}


		Output1 = Mathf.Max (Output1, Output2);

		return Output1;
	}

}
