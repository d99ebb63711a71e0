// Stand-in for the Unity engine: audio playback as state (clip, volume, pitch, time). Playing
// sources advance their time each frame, and the listener mixes their clips' samples for
// GetOutputData; nothing is heard.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Mono samples at `frequency`; null means silence.
        internal float[] samples;
        internal int frequency = 8000;
        internal float seconds;

        internal AudioClip() { }

        public float length => seconds;
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playingSources = new List<AudioSource>();

        AudioClip sourceClip;
        float sourceVolume = 1, sourcePitch = 1, playTime, blend;
        bool looping, playing;

        static AudioSource() => Engine.Resetting += playingSources.Clear;

        // Setting another clip stops the source, as in Unity.
        public AudioClip clip
        {
            get => sourceClip;
            set
            {
                if (ReferenceEquals(value, sourceClip)) return;
                sourceClip = value;
                playing = false;
                playTime = 0;
            }
        }

        public float volume { get => sourceVolume; set => sourceVolume = Mathf.Clamp01(value); }
        public float pitch { get => sourcePitch; set => sourcePitch = value; }
        public float time { get => playTime; set => playTime = Mathf.Clamp(value, 0, sourceClip ? sourceClip.length : 0); }
        public bool loop { get => looping; set => looping = value; }
        public float spatialBlend { get => blend; set => blend = Mathf.Clamp01(value); }
        public bool isPlaying => playing && sourceClip;

        public void Play()
        {
            playTime = 0;
            playing = sourceClip;
            if (playing && !playingSources.Contains(this)) playingSources.Add(this);
        }

        public void Stop()
        {
            playing = false;
            playTime = 0;
        }

        // A clone of a playing source joins the registry when it starts to run.
        internal override void OnShown()
        {
            if (playing && !playingSources.Contains(this)) playingSources.Add(this);
        }

        // Sources that play now and are heard: running, with a clip.
        internal static IEnumerable<AudioSource> Audible()
        {
            foreach (AudioSource s in playingSources)
                if (s.isPlaying && s.Running) yield return s;
        }

        // Audio runs in real time, so time advances by the unscaled frame time.
        internal static void Tick()
        {
            playingSources.RemoveAll(s => s.destroyed || !s.isPlaying);
            foreach (AudioSource s in playingSources)
            {
                if (!s.Running) continue;
                float length = s.sourceClip.length;
                s.playTime += Time.unscaledDeltaTime * Math.Abs(s.sourcePitch);
                if (s.playTime < length) continue;
                if (s.looping && length > 0) s.playTime %= length;
                else s.Stop();
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        const int OutputRate = 44100;

        static AudioListener() => Engine.Resetting += () => volume = 1;

        public static float volume { get; set; } = 1;

        // The mix that plays from now on, at 44.1 kHz; the clips are mono, so both channels match.
        public static void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
            foreach (AudioSource s in AudioSource.Audible())
            {
                AudioClip clip = s.clip;
                if (clip.samples == null || clip.samples.Length == 0 || clip.frequency <= 0) continue;
                int count = clip.samples.Length;
                double step = (double)clip.frequency * Math.Abs(s.pitch) / OutputRate;
                double pos = s.time * clip.frequency;
                for (int i = 0; i < samples.Length; i++, pos += step)
                {
                    long index = (long)pos;
                    if (index >= count)
                    {
                        if (!s.loop) break;
                        index %= count;
                    }
                    samples[i] += clip.samples[index] * s.volume;
                }
            }
            for (int i = 0; i < samples.Length; i++) samples[i] *= volume;
        }
    }
}
