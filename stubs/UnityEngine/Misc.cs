// Stand-in for the Unity engine: ParticleSystem as play/stop state (one that no longer loops stops
// after its cycle), WWW and AssetBundle for mod loading (a local bundle file is read at once;
// StandIn/Bundles.cs has its form), and NetworkView.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Unity's defaults: a cycle (duration) of 5 s whose particles live 5 s.
        const float Duration = 5, Lifetime = 5;
        static readonly List<ParticleSystem> systems = new List<ParticleSystem>();

        // A new system plays, as with Unity's play-on-awake.
        bool playing = true;
        bool looping = true;
        float rate = 10;
        float age;

        static ParticleSystem() => StandIn.Engine.Resetting += systems.Clear;

        ParticleSystem() => systems.Add(this);

        public bool loop { get => looping; set => looping = value; }
        public float emissionRate { get => rate; set => rate = value; }
        public bool isPlaying => playing;
        public bool isStopped => !playing;

        public void Play()
        {
            if (!playing) age = 0;
            playing = true;
        }

        public void Stop() => playing = false;

        // Game time: a looping system starts cycle after cycle; one that no longer loops stops
        // once its cycle is over and its last particles have died.
        internal static void Tick()
        {
            systems.RemoveAll(p => p.destroyed);
            foreach (ParticleSystem p in systems)
            {
                if (!p.playing || p.owner == null || p.owner.isAsset || !p.Running) continue;
                p.age += Time.deltaTime;
                if (p.looping) p.age %= Duration;
                else if (p.age >= Duration + Lifetime) p.playing = false;
            }
        }
    }

    public class WWW : IDisposable
    {
        string address;
        internal AssetBundle bundle = null;

        WWW(string url) { address = url; }

        // The version only matters to Unity's cache, which is not kept here.
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url) { bundle = StandIn.Bundles.Load(url) };

        public string url => address;
        public bool isDone => true;
        public AssetBundle assetBundle => bundle;

        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        internal List<string> scenePaths = new List<string>();

        internal AssetBundle() { }

        public string[] GetAllScenePaths() => scenePaths.ToArray();
    }

    public class NetworkView : Behaviour
    {
        public bool isMine => true;
    }
}
