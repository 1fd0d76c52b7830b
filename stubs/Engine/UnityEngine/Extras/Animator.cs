// Stand-in for UnityEngine.Animator: parameters and the played state are stored; every state reads as
// finished (at its start while played backward). The clips are not in the project: a prefab's JSON may
// give the animation events of the clip it plays (name to seconds), sent to the object as Unity does
// when the clip reaches them; where it names them, the float parameter that multiplies the clip's
// speed (as a state's speed parameter), and for an event the bool parameter its transition needs.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        string stateName;
        bool backward;

        internal AnimatorStateInfo(string stateName, bool backward) { this.stateName = stateName; this.backward = backward; }

        // No clip runs, so a state lasts no time and is at its end, or at its start played backward.
        public float length { get { return 0f; } }
        public float normalizedTime { get { return backward ? 0f : 1f; } }

        // The state last played by name; when none was, the animator is taken to have reached
        // whichever state is asked about, so waits for a state end.
        public bool IsName(string name) { return stateName == null || stateName == name; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        string stateName;
        [SerializeField] Dictionary<string, float> events;
        [SerializeField] string speedParameter;
        [SerializeField] Dictionary<string, string> eventConditions;
        float clipTime;
        List<string> sent = new List<string>();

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

        public void Play(string stateName) { this.stateName = stateName; OnEnable(); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }

        void OnEnable()
        {
            clipTime = 0f;
            sent.Clear();
        }

        void Update()
        {
            if (events == null) return;
            clipTime = Mathf.Max(0f, clipTime + Time.deltaTime * ClipSpeed());
            foreach (KeyValuePair<string, float> e in events)
            {
                string condition;
                if (e.Value > clipTime || sent.Contains(e.Key)) continue;
                if (eventConditions != null && eventConditions.TryGetValue(e.Key, out condition) && !GetBool(condition)) continue;
                sent.Add(e.Key);
                gameObject.SendMessage(e.Key, SendMessageOptions.DontRequireReceiver);
            }
        }

        float ClipSpeed() { return string.IsNullOrEmpty(speedParameter) ? speed : speed * GetFloat(speedParameter); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateName, ClipSpeed() < 0f); }

        internal override Component CloneComponent()
        {
            Animator a = (Animator)base.CloneComponent();
            a.bools = new Dictionary<string, bool>(bools);
            a.floats = new Dictionary<string, float>(floats);
            a.sent = new List<string>();
            return a;
        }
    }
}
