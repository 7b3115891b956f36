// Stand-in for the Unity engine (not Unity's code): EngineHost — what the host (example, tests) uses to drive the world.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static event Action OnReset;
        // Raised each frame after Invokes with the scaled delta; the physics step follows.
        public static event Action<float> OnTweenStep;

        public static float FrameDelta { get; set; } = 1f / 60f;
        public static bool QuitRequested { get; set; }

        // Setting it loads the file when it exists; every PlayerPrefs change then writes it.
        public static string PlayerPrefsFile { get => PlayerPrefs.File; set => PlayerPrefs.File = value; }

        // A fresh world: no objects, prefabs, scenes or resources; PlayerPrefs emptied (file forgotten);
        // time, input and screen (1080x1920) back to their start.
        public static void Reset()
        {
            Engine.Clear();
            FrameDelta = 1f / 60f;
            QuitRequested = false;
            Resources.Clear();
            PlayerPrefs.Clear();
            Input.Reset();
            Screen.width = 1080;
            Screen.height = 1920;
            SceneManager.ClearHandlers();
            if (OnReset == null) return;
            foreach (Action handler in OnReset.GetInvocationList())
            {
                try { handler(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Input swap, Starts, Updates, coroutines, Invokes, tweens, physics, end of frame (WaitForEndOfFrame,
        // destroys, a pending scene load); then Time.time moves on.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        public static void StepSeconds(float seconds) => Step((int)Math.Ceiling(seconds / FrameDelta - 1e-4));

        public static void RegisterScene(string name, Action builder) => Engine.scenes[name] = builder;
        public static void LoadSceneNow(string name) => Engine.LoadScene(name);

        // Objects made inside build are prefab assets: no messages, not found by Find…, kept through loads.
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            Engine.prefabDepth++;
            try { return build(); }
            finally { Engine.prefabDepth--; }
        }

        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

        // Seen from the next frame on and kept until changed.
        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);
        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void ReleaseKey(KeyCode key) => Input.Release(key);

        // Live scene objects (kept ones too), roots and children, inactive included, in creation order.
        public static IEnumerable<GameObject> SceneObjects() => Engine.objects.FindAll(g => !g.m_Destroyed);

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.objects)
                if (!g.m_Destroyed && g.m_Name == name) return g;
            return null;
        }

        internal static void RaiseTweenStep(float dt)
        {
            if (OnTweenStep == null) return;
            foreach (Action<float> handler in OnTweenStep.GetInvocationList())
            {
                try { handler(dt); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
