// Stand-in for the Unity engine: legacy Animation and the Animator as state holders. Nothing is
// posed; the legacy states' time advances while they play, and the Animator keeps what it was told.
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public class AnimationClip : Object
    {
        internal float seconds;

        internal AnimationClip() { }

        public float length => seconds;
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal Animation owner;
        internal AnimationClip clip;
        string stateName;

        internal AnimationState(Animation owner, string name, AnimationClip clip)
        {
            this.owner = owner;
            stateName = name;
            this.clip = clip;
            if (clip != null) wrapMode = clip.wrapMode;
        }

        public string name => stateName;
        public float time { get; set; }
        public float speed { get; set; } = 1;
        public float length => clip ? clip.length : 1;
        public WrapMode wrapMode { get; set; }
        public float weight { get; set; } = 1;
        // An enabled state is playing.
        public bool enabled { get; set; }

        internal AnimationState CopyFor(Animation animation) => new AnimationState(animation, stateName, clip)
        {
            time = time, speed = speed, wrapMode = wrapMode, weight = weight, enabled = enabled,
        };

        // Advances a playing state; Once (and Default) stops and rewinds at the end, ClampForever
        // holds the last frame, Loop and PingPong run on (their time grows past the length).
        internal void Advance(float dt)
        {
            time += dt * speed;
            float end = length;
            switch (wrapMode)
            {
                case WrapMode.Loop:
                case WrapMode.PingPong:
                    break;
                case WrapMode.ClampForever:
                    time = Mathf.Clamp(time, 0, end);
                    break;
                default:
                    if ((speed >= 0 && time >= end) || (speed < 0 && time <= 0))
                    {
                        enabled = false;
                        time = 0;
                    }
                    break;
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        static readonly List<Animation> playingAnimations = new List<Animation>();

        AnimationClip defaultClip;
        AnimationCullingType culling;
        List<AnimationClip> clips = new List<AnimationClip>();
        List<AnimationState> states = new List<AnimationState>();

        static Animation() => Engine.Resetting += playingAnimations.Clear;

        public AnimationClip clip { get => defaultClip; set => defaultClip = value; }
        public AnimationCullingType cullingType { get => culling; set => culling = value; }

        // Never null: a state is made on demand, using the clip of that name if one was added.
        public AnimationState this[string name] => State(name, null);

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States()) if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name) => Find(name)?.enabled ?? false;

        public bool Play()
        {
            if (!defaultClip) return false;
            return Play(State(defaultClip.name, defaultClip));
        }

        public bool Play(string animation) => Play(State(animation, null));

        // The fade is not modelled: a cross-fade switches at once.
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState s = State(animation, null);
            s.weight = targetWeight;
            s.enabled = true;
            Register();
        }

        // Stopping rewinds the state.
        public void Stop(string name)
        {
            AnimationState s = Find(name);
            if (s == null) return;
            s.enabled = false;
            s.time = 0;
        }

        public void Stop()
        {
            foreach (AnimationState s in States()) { s.enabled = false; s.time = 0; }
        }

        public IEnumerator GetEnumerator() => new List<AnimationState>(States()).GetEnumerator();

        // Plays a state and stops the others; a state that already plays is not rewound.
        bool Play(AnimationState state)
        {
            foreach (AnimationState s in States())
                if (s != state && s.enabled) { s.enabled = false; s.time = 0; }
            state.enabled = true;
            state.weight = 1;
            Register();
            return true;
        }

        void Register()
        {
            if (!playingAnimations.Contains(this)) playingAnimations.Add(this);
        }

        // A clone shares its original's state objects at first; it gets copies of its own.
        List<AnimationState> States()
        {
            for (int i = 0; i < states.Count; i++)
                if (states[i].owner != this) states[i] = states[i].CopyFor(this);
            return states;
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in States()) if (s.name == name) return s;
            return null;
        }

        AnimationState State(string name, AnimationClip clip)
        {
            name ??= "";
            AnimationState s = Find(name);
            if (s == null)
            {
                clip ??= clips.Find(c => c && c.name == name);
                s = new AnimationState(this, name, clip);
                states.Add(s);
            }
            else if (s.clip == null && clip != null) s.clip = clip;
            return s;
        }

        // Adds a clip under its name; an existing state of that name without a clip takes it.
        internal void AddClip(AnimationClip clip)
        {
            if (!clip) return;
            clips.RemoveAll(c => c && c.name == clip.name);
            clips.Add(clip);
            AnimationState s = Find(clip.name);
            if (s != null && s.clip == null) s.clip = clip;
            if (!defaultClip) defaultClip = clip;
        }

        // A clone of a playing Animation joins the registry when it starts to run.
        internal override void OnShown()
        {
            if (isPlaying) Register();
        }

        internal static void Tick()
        {
            playingAnimations.RemoveAll(a => a.destroyed || !a.isPlaying);
            foreach (Animation a in playingAnimations.ToArray())
            {
                if (!a.Running) continue;
                foreach (AnimationState s in a.States())
                    if (s.enabled) s.Advance(Time.deltaTime);
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal List<string> parameterNames = new List<string>();
        internal List<AnimationClip> clips = new List<AnimationClip>();

        internal RuntimeAnimatorController() { }
    }

    public struct AnimatorClipInfo
    {
        AnimationClip clipRef;

        internal AnimatorClipInfo(AnimationClip clip) { clipRef = clip; }

        public AnimationClip clip => clipRef;
    }

    public class AnimatorControllerParameter
    {
        string paramName;

        internal AnimatorControllerParameter(string name) { paramName = name; }

        public string name => paramName;
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        AnimatorCullingMode culling;
        float playSpeed = 1;
        // Per layer: the state last played.
        List<string> layerStates = new List<string>();
        List<int> triggers = new List<int>();
        List<(int id, float value)> floats = new List<(int, float)>();

        public float speed { get => playSpeed; set => playSpeed = value; }
        public AnimatorCullingMode cullingMode { get => culling; set => culling = value; }
        public RuntimeAnimatorController runtimeAnimatorController { get => controller; set => controller = value; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                if (!controller) return new AnimatorControllerParameter[0];
                return controller.parameterNames.ConvertAll(n => new AnimatorControllerParameter(n)).ToArray();
            }
        }

        // Any stable hash will do: 32-bit FNV-1a of the UTF-16 code units.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
            return (int)h;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            while (layerStates.Count <= layer) layerStates.Add(null);
            layerStates[layer] = stateName;
        }

        // Layer weights are not modelled: nothing poses.
        public void SetLayerWeight(int layerIndex, float weight) { }

        public void SetTrigger(int id)
        {
            if (!triggers.Contains(id)) triggers.Add(id);
        }

        public void SetFloat(int id, float value)
        {
            int i = floats.FindIndex(f => f.id == id);
            if (i >= 0) floats[i] = (id, value);
            else floats.Add((id, value));
        }

        public float GetFloat(int id)
        {
            int i = floats.FindIndex(f => f.id == id);
            return i >= 0 ? floats[i].value : 0;
        }

        // A trigger that is set reads true.
        public bool GetBool(int id) => triggers.Contains(id);

        // The controller's clip named like the layer's current state, if there is one.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (!controller || layerIndex < 0 || layerIndex >= layerStates.Count || layerStates[layerIndex] == null)
                return new AnimatorClipInfo[0];
            AnimationClip clip = controller.clips.Find(c => c && c.name == layerStates[layerIndex]);
            return clip ? new[] { new AnimatorClipInfo(clip) } : new AnimatorClipInfo[0];
        }
    }
}
