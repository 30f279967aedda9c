// Stand-in for the Unity engine: Animator and StateMachineBehaviour; a trigger plays its state at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public float length, normalizedTime;
        public int fullPathHash => Animator.StringToHash(name ?? "");
        public bool IsName(string n) => n == name;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state machine's behaviours (the host fills this list).</summary>
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        [NonSerialized] string state = "Idle";
        [NonSerialized] float normalizedTime;

        public static int StringToHash(string name) { int h = 17; foreach (char c in name) h = h * 31 + c; return h; }

        /// <summary>Plays the state named by the trigger at once: each behaviour gets OnStateEnter then OnStateExit.</summary>
        public void SetTrigger(string name)
        {
            state = name;
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in behaviours.ToArray())
            {
                b.OnStateEnter(this, info, 0);
                b.OnStateExit(this, info, 0);
            }
        }

        /// <summary>
        /// The layer is ignored and length is always 1, unlike Unity.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { name = state, length = 1, normalizedTime = normalizedTime };
        /// <summary>
        /// Only the time is stored; the hash and layer are ignored, whereas Unity switches to that
        /// state.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) => this.normalizedTime = normalizedTime;

        public T GetBehaviour<T>() where T : StateMachineBehaviour => behaviours.OfType<T>().FirstOrDefault();
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => behaviours.OfType<T>().ToArray();

        internal override void AfterClone() => behaviours = behaviours.Select(b => b == null ? null : Instantiate(b)).ToList();
    }
}
