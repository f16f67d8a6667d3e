// Part of the Unity engine stand-in: Animator (named states with a length and a next state; parameters stored, nothing drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An Animator state from a prefab's "state" line.</summary>
    internal struct AnimatorStateDef
    {
        public string name;
        public float length;
        public string next;
        public bool loop;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        /// <summary>True for the state's name, also written "Base Layer.name".</summary>
        public bool IsName(string name) => stateName != null && (name == stateName || name == "Base Layer." + stateName);
    }

    /// <summary>
    /// The first state listed is the default. The current state's normalizedTime grows by dt * speed / length;
    /// past 1 a state goes on to its next state, else keeps counting (a looping state counts its loops, a
    /// non-looping one holds at its end).
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField] internal List<AnimatorStateDef> states = new List<AnimatorStateDef>();
        public float speed = 1f;
        internal string current;
        float normTime;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

        internal void AddState(AnimatorStateDef def)
        {
            states.Add(def);
            if (current == null) { current = def.name; normTime = 0; }
        }

        int Find(string name) => states.FindIndex(s => s.name == name || "Base Layer." + s.name == name);

        /// <summary>Goes to the state; a state already playing restarts only when normalizedTime is given.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int i = Find(stateName);
            if (i < 0)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found (" + stateName + ") on " + name);
                return;
            }
            bool same = current == states[i].name;
            current = states[i].name;
            if (!float.IsNegativeInfinity(normalizedTime)) normTime = normalizedTime;
            else if (!same) normTime = 0;
        }

        /// <summary>Stored only: the placeholder states have no transitions.</summary>
        public void SetBool(string name, bool value) => bools[name] = value;
        /// <summary>Stored only: nothing is drawn.</summary>
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
        /// <summary>Recorder API: stops nothing (the game calls it, the states go on).</summary>
        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int i = current == null ? -1 : Find(current);
            if (i < 0) return new AnimatorStateInfo();
            return new AnimatorStateInfo { stateName = current, normalizedTime = normTime };
        }

        internal override void AfterClone(Component source)
        {
            current = states.Count > 0 ? states[0].name : null;
            normTime = 0;
        }

        internal static void AdvanceAll(float dt)
        {
            foreach (Animator a in Engine.animators.ToArray())
                if (!a.destroyed && a.enabled && a.gameObject.activeInHierarchy) a.Advance(dt);
        }

        void Advance(float dt)
        {
            int i = current == null ? -1 : Find(current);
            if (i < 0) return;
            AnimatorStateDef s = states[i];
            normTime += s.length > 0 ? dt * speed / s.length : 1f;
            if (normTime >= 1f && !string.IsNullOrEmpty(s.next) && Find(s.next) >= 0)
            {
                current = states[Find(s.next)].name;
                normTime = 0;
            }
        }
    }
}
