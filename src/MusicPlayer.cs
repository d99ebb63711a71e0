/*
 * Plays random songs, crossfading between two AudioSources once InGameMenu.BattleStarted is true.
 * A new song avoids an immediate repeat and starts on whichever source is idle. The fade then
 * moves volume from the old source to the new one until the fade-in reaches MaxVolume and the
 * fade-out reaches 0. When the current source gets within endfade seconds of its clip's end,
 * NewSong is set and the cycle repeats. MaxVolume comes from the "vol2" PlayerPrefs key.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour {

    public AudioClip[] Songs;

    public AudioSource source;
    public AudioSource source2;

    public float MaxVolume = 1;

    public float FadeSpeedMult = 0.5f;

    public float EndCut = 2;

    int LastSong;

    bool NewSong;

    bool fading;

    int SourcePlaying;

    public bool SkipToEnd;

    float endfade;

    // Use this for initialization
    void Start () {

        MaxVolume = PlayerPrefs.GetFloat("vol2", 0.7f);

        // Volume moves by MaxVolume × FadeSpeedMult per second, so a fade takes 1/FadeSpeedMult
        // seconds. With the defaults, endfade is 2 × 2 + 2 = 6 seconds before the end.
        endfade = ((1 / FadeSpeedMult) * 2) + EndCut;

        NewSong = true;

        LastSong = -1;

        // Both sources live on new objects of their own, so they start at the default volume.
        GameObject musicObject = new GameObject("music");
        GameObject music2Object = new GameObject("music2");

        source = musicObject.AddComponent<AudioSource>();
        source2 = music2Object.AddComponent<AudioSource>();

    }
	
	// Update is called once per frame
	void Update () {

        if(InGameMenu.BattleStarted)
        {
            if(SkipToEnd)
            {
                if (source2.clip)
                {
                    // Jumps to 1 second before the point that triggers the next song.
                    source2.time = source2.clip.length - endfade - 1;
                }

                if (source.clip)
                {
                    source.time = source.clip.length - endfade - 1;
                }

                SkipToEnd = false;
            }

            if (NewSong)
            {
                

                fading = true;

                NewSong = false;

                // Random.value can return 1.0, which would give an index equal to Songs.Length, so
                // the index is capped at the last song.
                int randSong = Mathf.Min((int)(Random.value * Songs.Length), Songs.Length - 1);

                // A repeat steps to the next song, wrapping to 0. With only one song, the same
                // clip plays again.
                if (randSong == LastSong)
                {
                    if(randSong < Songs.Length-1)
                    {
                        randSong++;
                    }
                    else
                    {
                        randSong = 0;
                    }
                }

                LastSong = randSong;

                // The new clip goes to the source that is not playing. SourcePlaying records which
                // source is fading in.
                if (source.isPlaying)
                {
                    SourcePlaying = 1;
                    source2.clip = Songs[randSong];
                    source2.Play();
                    source2.time = 0;
                }
                else
                {
                    SourcePlaying = 0;
                    source.clip = Songs[randSong];
                    source.time = 0;
                    source.Play();
                }

            }

            if (fading)
            {
                if (SourcePlaying == 1)
                {

                    source.volume -= Time.deltaTime * MaxVolume * FadeSpeedMult;
                    source2.volume += Time.deltaTime * MaxVolume * FadeSpeedMult;

                    if (source2.volume >= MaxVolume && source.volume <= 0)
                    {
                        fading = false;

                        source.Stop();

                    }

                }

                if (SourcePlaying == 0)
                {

                    source.volume += Time.deltaTime * MaxVolume * FadeSpeedMult;
                    source2.volume -= Time.deltaTime * MaxVolume * FadeSpeedMult;

                    if (source.volume >= MaxVolume && source2.volume <= 0)
                    {
                        fading = false;

                        source2.Stop();

                    }

                }

                // Only the upper bound is clamped here. AudioSource.volume itself stays within
                // 0..1, so the lower bound of 0 is still reached.
                source.volume = Mathf.Min(MaxVolume, source.volume);
                source2.volume = Mathf.Min(MaxVolume, source2.volume);


            }

        }

        // Runs even before the battle starts, but only when no fade is in progress.
        if (!fading && source.clip)
        {
            if (SourcePlaying == 0 && source.time >= source.clip.length - endfade)
            {

                NewSong = true;

            }

            if (SourcePlaying == 1 && source2.time >= source2.clip.length - endfade)
            {

                NewSong = true;

            }
        }

	}
}
