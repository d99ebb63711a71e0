using UnityEngine;

/// <summary>
/// Plays the soldiers' sounds (voices, death cries, weapon hits) at the soldier's position through a
/// fixed pool of MaxSounds AudioSources, so a big battle never starts more sounds than that at once.
/// Found by tag "unitsounds" by CompanyAI and MassProjectile.
/// </summary>
public class UnitSoundManage : MonoBehaviour {

	public int MaxSounds = 32;

	AudioSource[] sources;
	SpriteManager.Soldier[] owners;	// soldier whose sound each source plays
	bool[] voices;					// whether that sound is a voice line
	float[] startTimes;

	void Awake () {
		sources = new AudioSource[MaxSounds];
		owners = new SpriteManager.Soldier[MaxSounds];
		voices = new bool[MaxSounds];
		startTimes = new float[MaxSounds];
		for (int i = 0; i < MaxSounds; i++)
		{
			GameObject obj = new GameObject("UnitSound" + i);
			obj.transform.parent = transform;
			sources[i] = obj.AddComponent<AudioSource>();
			// Fully 3D, so the sound comes from where the soldier stands.
			sources[i].spatialBlend = 1;
		}
	}

	/// <summary>
	/// Plays clip at the soldier with pitch basePitch ± pitchVariation. A voice line is dropped while
	/// the same soldier's previous voice line is still playing. The sound takes an idle source, or
	/// else the one that has been playing longest.
	/// </summary>
	public void RequestLocalSound (SpriteManager.Soldier unit, AudioClip clip, float pitchVariation, float volume, bool voice = false, float basePitch = 1f) {
		if (clip == null || unit == null || sources.Length == 0)
		{
			return;
		}

		int pick = -1;
		for (int i = 0; i < sources.Length; i++)
		{
			if (sources[i].isPlaying)
			{
				// One voice at a time per soldier.
				if (voice && voices[i] && owners[i] == unit)
				{
					return;
				}
			}
			else if (pick < 0)
			{
				pick = i;
			}
		}
		if (pick < 0)
		{
			pick = 0;
			for (int i = 1; i < sources.Length; i++)
			{
				if (startTimes[i] < startTimes[pick])
				{
					pick = i;
				}
			}
		}

		AudioSource source = sources[pick];
		owners[pick] = unit;
		voices[pick] = voice;
		startTimes[pick] = Time.time;
		source.transform.position = unit.Trans.Position;
		source.clip = clip;
		source.pitch = basePitch + Random.Range(-pitchVariation, pitchVariation);
		source.volume = volume;
		source.Play();
	}
}
