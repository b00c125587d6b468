// Stand-in for the Unity engine: Instantiate, copying objects the way the engine's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Action<GameObject> place)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>(), 0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = Engine.building;
            Engine.building = true;
            GameObject root;
            try { root = CopyTree(source.transform, null, map); }
            finally { Engine.building = wasBuilding; }
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            place?.Invoke(root);
            if (!Engine.building) Engine.WakeTree(new[] { root });
            return map[original];
        }

        static GameObject CopyTree(Transform from, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject src = from.gameObject;
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            map[from] = go.transform;
            go.transform.localPosition = from.localPosition;
            go.transform.localRotation = from.localRotation;
            go.transform.localScale = from.localScale;
            if (parent != null) go.transform.SetParentRaw(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (Transform child in from.children.ToList()) CopyTree(child, go.transform, map);
            return go;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializable(f.FieldType, true);
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray) return IsSerializable(t.GetElementType(), false);
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], false);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable || t.IsValueType && t.Namespace == "UnityEngine";
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth + 1));
        }

        static object Copy(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null list or array becomes empty, as in Unity's serializer. Any other null value
            // stays null here, whereas Unity fills a null field of a serializable class type with
            // a new default instance.
            if (value == null) return IsList(declared) ? EmptyList(declared) : null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType && t.Namespace == "UnityEngine") return value;
            if (depth > MaxDepth) return declared.IsValueType ? Activator.CreateInstance(declared) : null;
            if (value is Array array)
            {
                Type element = t.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), element, map, depth + 1), i);
                return copy;
            }
            if (value is IList list)
            {
                Type element = t.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(Copy(item, element, map, depth + 1));
                return copy;
            }
            object result = t.IsValueType ? value : (t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t));
            CopyFields(value, result, map, depth);
            return result;
        }

        static bool IsList(Type t) { return t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static object EmptyList(Type t) { return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t); }

        /// <summary>Serialized lists and arrays left null become empty, on the object and the serializable values it holds.</summary>
        internal static void FillNullLists(object target, int depth = 0)
        {
            if (target == null || depth > MaxDepth) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object value = f.GetValue(target);
                if (value == null && IsList(f.FieldType)) f.SetValue(target, EmptyList(f.FieldType));
                else if (value is IEnumerable items && !(value is string)) { foreach (object item in items) if (item != null && !(item is Object) && !item.GetType().IsPrimitive && !item.GetType().IsValueType) FillNullLists(item, depth + 1); }
                else if (value != null && !(value is Object) && !f.FieldType.IsValueType && !(value is string)) FillNullLists(value, depth + 1);
            }
        }
    }
}
