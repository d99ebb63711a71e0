// Stand-in for the Unity engine: ParticleSystem as play/stop state, WWW and AssetBundle for mod
// loading (a local bundle file is read at once; StandIn/Bundles.cs has its form), and NetworkView.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // A new system plays, as with Unity's play-on-awake.
        bool playing = true;
        bool looping = true;
        float rate = 10;

        public bool loop { get => looping; set => looping = value; }
        public float emissionRate { get => rate; set => rate = value; }
        public bool isPlaying => playing;
        public bool isStopped => !playing;

        public void Play() => playing = true;
        public void Stop() => playing = false;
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
