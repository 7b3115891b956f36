// Stand-in for the Unity engine (not Unity's code): Instantiate — copies a hierarchy field by field the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    // Every component (engine ones too) is copied by Unity's rules: a new instance (initializers and constructor run),
    // then its public and [SerializeField] instance fields, base classes' included. References into the copied
    // hierarchy point to the copies; lists, arrays and [Serializable] classes/structs are copied deep; UnityEvents are
    // fresh; anything else (private fields, properties, delegates, other types) keeps the new instance's value.
    internal static class Cloner
    {
        static readonly object Skip = new object();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static T Instantiate<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject root = original as GameObject ?? (original as Component)?.m_GameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (root == null) return (T)CopyAsset(original, map);
            var pairs = new List<KeyValuePair<Component, Component>>();
            Engine.hold++;
            try
            {
                GameObject copy = CopyTree(root, map, pairs);
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map, 0);
                copy.m_Name = root.m_Name + "(Clone)";
                Place(copy.m_Transform, root.m_Transform, parent, worldStays, pos, rot);
            }
            finally { Engine.hold--; }
            Engine.Release();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform st = src.m_Transform;
            var g = new GameObject(src.m_Name, st is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            g.tag = src.tag;
            g.m_ActiveSelf = src.m_ActiveSelf;
            Transform t = g.m_Transform;
            t.m_Pos = st.m_Pos;
            t.m_Rot = st.m_Rot;
            t.m_Scale = st.m_Scale;
            map[src] = g;
            map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                Engine.Attach(g, n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in st.m_Children)
            {
                Transform ct = CopyTree(child.m_GameObject, map, pairs).m_Transform;
                ct.m_Parent = t;
                t.m_Children.Add(ct);
            }
            return g;
        }

        // No parent: the original's world pose. Parent: its local pose under the parent (or its world pose when
        // worldStays). A given position and rotation are world values.
        static void Place(Transform t, Transform src, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (pos.HasValue)
            {
                t.position = pos.Value;
                t.rotation = rot.Value;
            }
            else if (parent == null ? src.m_Parent != null : worldStays)
            {
                t.position = src.position;
                t.rotation = src.rotation;
                if (parent != null) t.m_Scale = Transform.Div(src.lossyScale, parent.lossyScale);
            }
        }

        static Object CopyAsset(Object original, Dictionary<object, object> map)
        {
            var copy = (Object)New(original.GetType());
            map[original] = copy;
            CopyFields(original, copy, map, 0);
            copy.m_Name = original.m_Name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Engine.Send(copy, "Awake", typeof(ScriptableObject));
                Engine.Send(copy, "OnEnable", typeof(ScriptableObject));
            }
            return copy;
        }

        static bool IsEngineBase(Type t) =>
            t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) ||
            t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (Type t = to.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object v = Copy(f.FieldType, f.GetValue(from), map, depth);
                    if (v != Skip) f.SetValue(to, v);
                }
        }

        static object Copy(Type type, object v, Dictionary<object, object> map, int depth)
        {
            if (depth > 10) return Skip;
            if (typeof(Object).IsAssignableFrom(type)) return v != null && map.TryGetValue(v, out object mapped) ? mapped : v;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return v;
            if (typeof(Delegate).IsAssignableFrom(type)) return Skip;
            // The clone's event is a new, empty one, while Unity's Instantiate keeps the
            // persistent listeners set in the inspector and drops only those added at run time.
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                Type made = type.IsAbstract ? v?.GetType() : type;
                return made == null ? Skip : New(made);
            }
            if (type.IsArray)
            {
                if (type.GetArrayRank() != 1) return Skip;
                Type et = type.GetElementType();
                var src = (Array)v;
                Array dst = Array.CreateInstance(et, src?.Length ?? 0);
                for (int i = 0; i < dst.Length; i++)
                {
                    // An element that is itself a list or array is copied deep here, while Unity's
                    // serializer skips nested collections such as jagged arrays and lists of
                    // lists, which leaves the new instance's value.
                    object e = Copy(et, src.GetValue(i), map, depth + 1);
                    if (e == Skip) return Skip;
                    dst.SetValue(e, i);
                }
                return dst;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var dst = (IList)Activator.CreateInstance(type);
                if (v != null)
                    foreach (object item in (IList)v)
                    {
                        object e = Copy(et, item, map, depth + 1);
                        if (e == Skip) return Skip;
                        dst.Add(e);
                    }
                return dst;
            }
            string ns = type.Namespace ?? "";
            // System value types other than primitives, such as DateTime or decimal, keep the
            // original's value here, while Unity's serializer skips them. The UnityEngine branch
            // below shares class values such as AnimationCurve, while Unity gives the clone its
            // own copy.
            if (ns == "System" || ns.StartsWith("System.")) return type.IsValueType ? v : Skip;
            // Engine values (Vector3, Color, Bounds…) and engine helper classes (AnimationCurve) are taken as they are.
            if (ns == "UnityEngine" || ns.StartsWith("UnityEngine.")) return v;
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsAbstract || type.ContainsGenericParameters) return Skip;
            object copy = type.IsValueType ? Activator.CreateInstance(type) : New(type);
            if (v != null) CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static object New(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }
    }
}
