// Part of the Unity engine stand-in: the host's way to make the assets that Unity would load
// from files (animation and audio clips, animator controllers, what a Resources folder holds).
using UnityEngine;

namespace StandIn
{
    public static class Assets
    {
        public static UnityEngine.AnimationClip AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
            => new UnityEngine.AnimationClip { name = name, seconds = length, wrapMode = wrapMode };

        /// <summary>A mono clip; without samples it is silence of the given length.</summary>
        public static UnityEngine.AudioClip AudioClip(string name, float seconds, float[] samples = null, int frequency = 8000)
            => new UnityEngine.AudioClip { name = name, seconds = seconds, samples = samples, frequency = frequency };

        /// <summary>Makes the clip available under its name; the first clip added also becomes
        /// the default clip when none is set.</summary>
        public static void AddClip(Animation animation, UnityEngine.AnimationClip clip) => animation.AddClip(clip);

        /// <summary>Puts the asset where Resources.Load(path) finds it, as a Resources folder would.</summary>
        public static void Resource(string path, UnityEngine.Object asset) => Resources.Add(path, asset);

        public static RuntimeAnimatorController Controller(string[] parameters, params UnityEngine.AnimationClip[] clips)
        {
            var controller = new RuntimeAnimatorController();
            if (parameters != null) controller.parameterNames.AddRange(parameters);
            if (clips != null) controller.clips.AddRange(clips);
            return controller;
        }
    }
}
