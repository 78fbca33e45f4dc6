// Stand-in for the Unity engine: Behaviour, MonoBehaviour, coroutines and Invoke, written for this
// project from what the game's scripts call. Not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool enabledField = true;
        internal bool awoken, live, started;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (value && gameObject.activeInHierarchy && awoken) Engine.Enable(this);
                else if (!value) Engine.Disable(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && gameObject.activeInHierarchy; }
        }

        internal override void ResetClone()
        {
            base.ResetClone();
            awoken = live = started = false;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Resumes in the coroutine pass of the next frame, after every Update: there is no rendering.
    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

        internal override void ResetClone()
        {
            base.ResetClone();
            coroutines = new List<Coroutine>();
            invokes = new List<KeyValuePair<string, float>>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine };
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Engine.Advance(this, co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
                if (co.routine == routine) co.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines) co.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
        }

        public void CancelInvoke(string methodName)
        {
            invokes.RemoveAll(i => i.Key == methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
