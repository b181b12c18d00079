// Stand-in for the UnityEngine engine: the Animator. Nothing is animated; it keeps its parameters
// and the state it was last told to play.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Avatar : Object { }
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime, speed;
        public bool IsName(string n) => n == name;
    }

    public class Animator : Behaviour
    {
        public Avatar avatar;
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;
        float stateStart;

        T Get<T>(string n) => parameters.TryGetValue(n, out var v) && v is T t ? t : default;
        public void SetBool(string n, bool v) => parameters[n] = v;
        public bool GetBool(string n) => Get<bool>(n);
        public void SetFloat(string n, float v) => parameters[n] = v;
        public float GetFloat(string n) => Get<float>(n);
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => Get<int>(n);
        public void SetTrigger(string n) => parameters[n] = true;
        public void ResetTrigger(string n) => parameters.Remove(n);

        /// <summary>
        /// The normalizedTime argument is ignored; Unity starts the state at that point.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { state = stateName; stateStart = Time.time; }
        public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = 0f) => Play(stateName);

        /// <summary>
        /// normalizedTime counts elapsed seconds times speed, where Unity gives the fraction of the
        /// state's length played.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { name = state, speed = speed, normalizedTime = (Time.time - stateStart) * speed };
    }
}
