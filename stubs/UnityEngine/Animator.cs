// Stand-in for UnityEngine.Animator: named states from the prefab data (length and animation events); events call the named method on the object's components.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        [Serializable] public class Event { public float time; public string function; public string arg; }
        [Serializable] public class State { public string name; public float length; public List<Event> events = new List<Event>(); }

        public List<State> states = new List<State>();
        public float speed { get; set; } = 1;
        [NonSerialized] State current;
        [NonSerialized] string currentName;
        [NonSerialized] float time, from;
        [NonSerialized] bool fresh;
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void Play(string stateName) { if (stateName != currentName) Play(stateName, -1, 0); }
        public void Play(string stateName, int layer) => Play(stateName);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentName = stateName;
            current = states?.Find(s => s.name == stateName);
            float len = current?.length ?? 0;
            time = from = float.IsInfinity(normalizedTime) ? 0 : normalizedTime * len;
            fresh = true;
        }
        /// <summary>
        /// Plays the state of the same name in this stub, unlike Unity, which sets a trigger
        /// parameter for the controller's transitions to consume.
        /// </summary>
        public void SetTrigger(string name) => Play(name, -1, 0);
        /// <summary>
        /// Only stored in this stub, where no transition reads it, unlike Unity, where parameters
        /// drive the controller's transitions.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void Update(float deltaTime) => Advance(deltaTime * speed);

        internal void Advance(float dt)
        {
            if (currentName == null) return;
            var st = current;
            float prev = time;
            time += dt;
            if (st == null || st.events == null) { fresh = false; return; }
            foreach (var e in st.events.ToArray())
            {
                bool hit = fresh ? e.time >= from && e.time <= time : e.time > prev && e.time <= time;
                if (!hit) continue;
                Fire(e);
                if (current != st || gone) return;
            }
            fresh = false;
        }

        void Fire(Event e)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (!(c is MonoBehaviour) || c.gone) continue;
                var m = Engine.FindMethod(c.GetType(), e.function, true);
                if (m == null) continue;
                var ps = m.GetParameters();
                object arg = null;
                try { if (ps.Length == 1 && e.arg != null) arg = ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, e.arg) : Convert.ChangeType(e.arg, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture); }
                catch (FormatException) { Debug.LogWarning("Animator: bad event argument " + e.arg); }
                Engine.Send(c, e.function, arg, true);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float len = current?.length ?? 0;
            return new AnimatorStateInfo(currentName, len, currentName == null || len <= 0 ? 1 : time / len);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;
        internal AnimatorStateInfo(string name, float length, float normalizedTime) { this.name = name; this.length = length; this.normalizedTime = normalizedTime; }
        public float length { get; }
        public float normalizedTime { get; }
        public bool IsName(string n) => name != null && (n == name || n.EndsWith("." + name));
    }
}
