// Stand-in for the Unity engine (not Unity's code): Input (keys and touches the host sets), Touch, KeyCode, Screen, Camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306
    }

    // What the host gave is seen from the next frame on: keys down/up for one frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> hostHeld = new HashSet<KeyCode>(), hostDown = new HashSet<KeyCode>(), hostUp = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0], hostTouches = new Touch[0];

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static Touch[] touches => (Touch[])current.Clone();

        internal static void Press(KeyCode key)
        {
            hostHeld.Add(key);
            hostDown.Add(key);
        }

        internal static void Release(KeyCode key)
        {
            if (hostHeld.Remove(key) || hostDown.Contains(key)) hostUp.Add(key);
        }

        internal static void SetTouches(Touch[] touches) => hostTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();

        internal static void NextFrame()
        {
            Move(hostDown, down);
            Move(hostUp, up);
            current = hostTouches;
        }

        static void Move(HashSet<KeyCode> from, HashSet<KeyCode> to)
        {
            to.Clear();
            to.UnionWith(from);
            from.Clear();
        }

        internal static void Reset()
        {
            foreach (HashSet<KeyCode> s in new[] { down, up, hostHeld, hostDown, hostUp }) s.Clear();
            current = hostTouches = new Touch[0];
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable here so the host can choose the view size. In Unity, Screen.width and
        /// Screen.height are read-only and report the actual display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    // Looks along its transform's forward; the view is Screen.width x Screen.height.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        /// <summary>
        /// Here the aspect is read-only and taken from the screen size. Unity's Camera.aspect can
        /// be set and is based on the camera's own pixel rectangle.
        /// </summary>
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

        // The first enabled camera on an active scene object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.objects)
                    if (!g.m_Destroyed && g.CompareTag("MainCamera") && g.activeInHierarchy)
                        foreach (Component c in g.m_Components)
                            if (c is Camera cam && cam.m_Enabled) return cam;
                return null;
            }
        }

        // z is the distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float halfHeight = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            var local = new Vector3((p.x * 2f - 1f) * halfHeight * aspect, (p.y * 2f - 1f) * halfHeight, p.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }
    }
}
