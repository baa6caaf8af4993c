// Part of the Unity engine stand-in: what Object.Instantiate does. A GameObject is copied with its
// children and components; serialized values are copied (engine components' state wholly), and
// references into the original hierarchy point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags c_fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp != null) go = comp.gameObject;
            if (go == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Behaviour> toWake = new List<Behaviour>();
            GameObject clone = CopyHierarchy(go, map, toWake);
            clone.name = go.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }

            Transform t = clone.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
                if (worldPositionStays)
                {
                    t.position = go.transform.position;
                    t.rotation = go.transform.rotation;
                }
            }
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;

            if (!clone.IsPrefabAsset && clone.activeInHierarchy)
            {
                EngineLoop.LoadObjects(() =>
                {
                    foreach (Behaviour b in toWake) Lifecycle.ComponentAdded(b);
                });
            }
            return comp != null ? map[comp] : clone;
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map, List<Behaviour> toWake)
        {
            GameObject copy = new GameObject(source.name, EngineLoop.BuildingPrefab);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.isStatic = source.isStatic;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(copy);
                copy.m_components.Add(nc);
                map[c] = nc;
                Behaviour b = nc as Behaviour;
                if (b != null)
                {
                    b.SetEnabledSilently(((Behaviour)c).enabled);
                    toWake.Add(b);
                }
            }
            foreach (Transform child in st.Children)
            {
                GameObject cc = CopyHierarchy(child.gameObject, map, toWake);
                cc.transform.SetParent(ct, false);
            }
            return copy;
        }

        private static bool IsEngineType(Type t) { return t.Assembly == typeof(Cloner).Assembly; }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(c_fields))
                {
                    if (f.IsInitOnly && !engine) continue;
                    if (!engine && !IsSerialized(f)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map, engine));
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsStatic) return false;
            if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) return false;
            return IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Element types are checked recursively, so a jagged array, a list of lists or a list
            // of arrays counts as serialized here and is copied to the clone; Unity does not
            // serialize nested containers, so its Instantiate leaves such a field uncopied.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            return IsEngineType(t) || t.IsSerializable;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, bool engine)
        {
            // A null field value stays null in the clone here, whereas Unity's serializer does not
            // keep null for a serialized array, list or [Serializable] class field and gives the
            // clone an empty or default-constructed one instead.
            if (value == null) return null;
            Object uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate) return value;
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; ++i) copy.SetValue(CopyValue(arr.GetValue(i), map, engine), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)value) list.Add(CopyValue(o, map, engine));
                return list;
            }
            if (value is IDictionary)
            {
                return engine ? Activator.CreateInstance(t, value) : value;
            }
            if (t.IsValueType && !IsEngineType(t) && !t.IsSerializable) return value;
            if (IsEngineType(t) || t.IsSerializable)
            {
                if (t.IsValueType && IsEngineType(t)) return value;
                object copy = t.IsValueType ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                if (!t.IsValueType)
                {
                    ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (ctor != null) copy = ctor.Invoke(null);
                }
                for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                {
                    foreach (FieldInfo f in bt.GetFields(c_fields))
                    {
                        if (!engine && !IsEngineType(t) && !IsSerialized(f)) continue;
                        f.SetValue(copy, CopyValue(f.GetValue(value), map, engine || IsEngineType(t)));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
