// Stand-in for UnityEngine.Animator: parameters and the played state are stored; every state reads as finished.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        string stateName;

        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        // No clip runs, so a state lasts no time and is at its end.
        public float length { get { return 0f; } }
        public float normalizedTime { get { return 1f; } }

        // The state last played by name; when none was, the animator is taken to have reached
        // whichever state is asked about, so waits for a state end.
        public bool IsName(string name) { return stateName == null || stateName == name; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        string stateName;

        public float speed { get; set; }

        public Animator()
        {
            speed = 1f;
        }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name)
        {
            bool v;
            return bools.TryGetValue(name, out v) && v;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name)
        {
            float v;
            return floats.TryGetValue(name, out v) ? v : 0f;
        }

        public void Play(string stateName) { this.stateName = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { this.stateName = stateName; }
        public void CrossFade(string stateName, float transitionDuration) { this.stateName = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateName); }

        internal override Component CloneComponent()
        {
            Animator a = (Animator)base.CloneComponent();
            a.bools = new Dictionary<string, bool>(bools);
            a.floats = new Dictionary<string, float>(floats);
            return a;
        }
    }
}
