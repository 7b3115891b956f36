// Stand-in for the Unity engine (not Unity's code): MonoBehaviour, coroutines and their yield instructions, Time, Application.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnableSent;

        // Runs the routine at once up to its first yield, as Unity does.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started because the routine is null.");
                return null;
            }
            GameObject g = m_GameObject;
            if (m_Destroyed || g == null || g.m_IsAsset || !g.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{g?.m_Name}' is inactive!");
                return null;
            }
            return Engine.StartRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Engine.StopRoutine(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.routines.ToArray())
                if (ReferenceEquals(c.m_Owner, this) && ReferenceEquals(c.m_Routine, routine)) Engine.StopRoutine(c);
        }

        // Methods named by string, private ones included, looked up on the runtime type and its bases.
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0f);

        /// <summary>
        /// A zero rate throws here too, and as ArgumentException, while Unity throws UnityException
        /// and accepts a rate of zero.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f) throw new ArgumentException("Invoke repeat rate has to be larger than 0.00001F");
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Child }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done, m_Stop, m_Running;
        internal Wait m_Wait;
        internal int m_ReadyFrame;
        internal double m_ResumeAt;
        internal System.Collections.Generic.List<Coroutine> m_Waiters;

        internal Coroutine() { }
    }

    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float time => (float)Engine.time;

        // Takes effect from the next frame; deltaTime and WaitForSeconds use scaled time.
        public static float timeScale
        {
            get => Engine.timeScale;
            set => Engine.timeScale = Math.Max(0f, value);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at true in this stub, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Only sets a flag here, while Unity ignores Quit in the editor.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;
    }
}
