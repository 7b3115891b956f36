// Stand-in for Unity's rendering, audio, physics and device components (not the real library): state holders the host can read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Colours, floats and keywords by shader property name; `color` is "_Color". Unset colours read as clear.
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> keywords = new HashSet<string>();

        Material() { }
        /// <summary>
        /// The string only becomes the name here; Unity builds materials from a shader or another
        /// material.
        /// </summary>
        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            keywords = new HashSet<string>(source.keywords);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
        public void SetColor(string property, Color value) => colors[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0f;
        public void SetFloat(string property, float value) => floats[property] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    // bounds = world AABB of the host-set localBounds through the transform (8 corners, position/rotation/lossyScale).
    static class BoundsMath
    {
        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 p = t.position, s = t.lossyScale, c = local.center, e = local.extents;
            Quaternion r = t.rotation;
            Bounds world = new Bounds(p + r * Vector3.Scale(s, c), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                world.Encapsulate(p + r * Vector3.Scale(s, corner));
            }
            return world;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        public Bounds localBounds;
        bool instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Bounds bounds => BoundsMath.ToWorld(transform, localBounds);

        public Material[] sharedMaterials
        {
            // The stored array itself is returned, so writing an element changes this renderer;
            // Unity's getter returns a copy that must be assigned back.
            get => m_Materials;
            set { m_Materials = value ?? new Material[0]; instanced = false; }
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                instanced = false;
            }
        }

        // First use replaces the shared materials with this renderer's own copies named "<name> (Instance)".
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    var copies = new Material[m_Materials.Length];
                    for (int i = 0; i < copies.Length; i++)
                        if (m_Materials[i] != null) copies[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    m_Materials = copies;
                    instanced = true;
                }
                // As with sharedMaterials, this is the live array, not the copy Unity returns.
                return m_Materials;
            }
            set => sharedMaterials = value;
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public Bounds localBounds;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public virtual Bounds bounds => BoundsMath.ToWorld(transform, localBounds);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get => localBounds.center; set => localBounds.center = value; }
        public Vector3 size { get => localBounds.size; set => localBounds.size = value; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    // Play/Stop/Pause state only (no particles); Play and Stop reach child systems too, as in Unity.
    public class ParticleSystem : Component
    {
        bool playing, paused;

        /// <summary>
        /// No duration is kept, so a played system reports playing until Stop or Pause; in Unity a
        /// non-looping system stops by itself.
        /// </summary>
        public bool isPlaying => playing && !paused && gameObject.activeInHierarchy;

        public void Play() => Play(true);
        public void Play(bool withChildren) => ForEach(withChildren, p => { p.playing = true; p.paused = false; });
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => ForEach(withChildren, p => { p.playing = false; p.paused = false; });
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) => ForEach(withChildren, p => { if (p.playing) p.paused = true; });
        /// <summary>
        /// Empty body: there are no particles here, while Unity's Clear removes the live ones.
        /// </summary>
        public void Clear() { }

        void ForEach(bool withChildren, Action<ParticleSystem> act)
        {
            if (!withChildren) { act(this); return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }
    }

    // Play records the clip name ("" for the default clip) and plays until Stop.
    public class Animation : Behaviour
    {
        bool playing;

        public List<string> Played { get; } = new List<string>();
        public bool isPlaying => playing;

        public bool Play() => Play("");
        /// <summary>
        /// Any name is accepted and true is always returned; Unity returns false when no such clip
        /// can play.
        /// </summary>
        public bool Play(string animation)
        {
            Played.Add(animation);
            playing = true;
            return true;
        }

        public void Stop() { playing = false; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Only a name is taken; Unity's Sprite.Create builds from a texture, rect and pivot.
        /// </summary>
        public static Sprite Create(string name) => new Sprite { name = name };
    }

    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, float length = 0f) => new AudioClip { name = name, length = length };
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    // No sound: Play/PlayOneShot append the clip name to Played. isPlaying holds after Play until Stop,
    // or until a non-looping clip with a length has run out.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        bool playing;
        float startTime;

        public List<string> Played { get; } = new List<string>();

        public bool isPlaying
        {
            get
            {
                if (!playing) return false;
                if (clip != null && !loop && clip.length > 0f && Time.time - startTime >= clip.length / Math.Max(Math.Abs(pitch), 1e-6f))
                    playing = false;
                return playing;
            }
        }

        public void Play()
        {
            if (clip != null) Played.Add(clip.name);
            playing = clip != null;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }
        /// <summary>
        /// Same as Stop here, with no paused position kept for a later resume as in Unity.
        /// </summary>
        public void Pause() { playing = false; }

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null) Played.Add(oneShot.name);
        }
    }

    public class AudioLowPassFilter : Behaviour { }

    public static class RenderSettings
    {
        static readonly Color defaultAmbient = new Color(0.212f, 0.227f, 0.259f, 1f);

        public static Color ambientLight = defaultAmbient;

        static RenderSettings() { EngineHost.OnReset += ResetToDefaults; }

        // Unity restores a scene's own lighting when it loads: the core calls this before each scene builder.
        internal static void ResetToDefaults() { ambientLight = defaultAmbient; }
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    // Only turning from angularVelocity (rad/s, inertia 1) is simulated: no gravity, no collisions.
    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public bool useGravity = true;

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            bool perStep = mode == ForceMode.Force || mode == ForceMode.Acceleration;
            angularVelocity += perStep ? torque * Time.deltaTime : torque;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }

        // Physics step: every live Rigidbody on an active scene object turns by angularVelocity*dt about
        // its world axis, then angularVelocity is damped by (1 - angularDrag*dt).
        internal static void StepAll(float dt)
        {
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in new List<GameObject>(EngineHost.SceneObjects()))
            {
                if (go == null || !go.activeInHierarchy) continue;
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb != null) bodies.Add(rb);
            }
            foreach (Rigidbody rb in bodies)
            {
                if (rb == null) continue;
                Vector3 w = rb.angularVelocity;
                if (w.sqrMagnitude > 0f)
                    rb.transform.Rotate(w.normalized, w.magnitude * dt * Mathf.Rad2Deg, Space.World);
                rb.angularVelocity = w * Math.Max(0f, 1f - rb.angularDrag * dt);
            }
        }
    }

    public static class Handheld
    {
        public static int VibrateCount;

        static Handheld() { EngineHost.OnReset += () => VibrateCount = 0; }

        /// <summary>
        /// Nothing vibrates: each call only adds one to VibrateCount, which a reset sets back to 0.
        /// </summary>
        public static void Vibrate() { VibrateCount++; }
    }

    // No JVM: every instance built and every call is recorded in Calls ("new cls(args)", "cls.method(args)") and
    // returns default(T); an AndroidJavaClass names its class and builds no instance.
    public class AndroidJavaObject : IDisposable
    {
        public static List<string> Calls = new List<string>();
        public readonly string className;

        static AndroidJavaObject() { EngineHost.OnReset += () => Calls.Clear(); }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Record("new " + className, args);
        }

        protected AndroidJavaObject(string className, bool isClass) { this.className = className; }

        void Record(string what, object[] args)
        {
            var parts = new List<string>();
            if (args != null) foreach (object a in args) parts.Add(a == null ? "null" : a.ToString());
            Calls.Add(what + "(" + string.Join(", ", parts) + ")");
        }

        public void CallStatic(string method, params object[] args) => Record(className + "." + method, args);
        public T CallStatic<T>(string method, params object[] args) { Record(className + "." + method, args); return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }
}
