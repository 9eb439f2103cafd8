// Stand-in for Unity's serializer: which fields are serialized, the nulls it fills, and the copy Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        private static readonly Assembly StubAssembly = typeof(Object).Assembly;
        private static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject) };

        /// <summary>
        /// Apart from delegates, the field's type is never checked here. Public Dictionary fields,
        /// and fields of classes without [Serializable], count as serialized in this stub and are
        /// copied by Instantiate. Unity's serializer skips both.
        /// </summary>
        public static bool IsSerialized(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
               && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
               && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        // Serialized fields of the type and its bases, base first, as Unity lays them out.
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && !EngineBases.Contains(t); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && !f.Name.Contains("<")) yield return f;
        }

        private static bool IsSerializableClass(Type t)
            => t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
               && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        // A null serialized field of List, array, string or [Serializable] class type is made non-null.
        public static void FillNulls(object obj, int depth = 0)
        {
            // Recursion here stops after depth 7, which is fewer nested levels than the depth
            // limit of 10 that Unity's serializer uses.
            if (obj == null || depth > 7) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var ft = f.FieldType;
                var value = f.GetValue(obj);
                if (value == null)
                {
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (IsSerializableClass(ft)) value = Activator.CreateInstance(ft, true);
                    if (value != null) f.SetValue(obj, value);
                }
                if (value != null && IsSerializableClass(ft)) FillNulls(value, depth + 1);
            }
        }

        // ---- copying for Instantiate
        private static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == StubAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !stub) continue;
                    if (EngineBases.Contains(t) && f.Name != "isEnabled") continue;
                    if (stub ? !f.IsLiteral : IsSerialized(f)) yield return f;
                }
            }
        }

        public static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in CopiedFields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        public static object CloneValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate _: return v;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (var item in (IList)v) copy.Add(CloneValue(item, map));
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) copy[e.Key] = CloneValue(e.Value, map);
                return copy;
            }
            // Nested copies made here run no constructor and copy every field, including
            // [NonSerialized] and private unmarked ones. Unity's Instantiate carries over only the
            // serialized fields of such classes.
            if (t.Assembly == StubAssembly || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                var copy = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, CloneValue(f.GetValue(v), map));
                return copy;
            }
            return v;
        }
    }

    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>();
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serializer.CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            Engine.BeginBuild();
            try
            {
                var root = CreateTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform && !(from is RectTransform)))
                        Serializer.CopyFields(from, pair.Value, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is RectTransform rf) CopyRect(rf, (RectTransform)pair.Value);
                root.name = source.name + "(Clone)";
                root.transform.SetParent(parent, worldPositionStays && position == null);
                if (position != null) root.transform.position = position.Value;
                if (rotation != null) root.transform.rotation = rotation.Value;
                return (Object)map[original];
            }
            finally { Engine.EndBuild(); }
        }

        private static GameObject CreateTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            map[source] = go;
            if (source.transform is RectTransform) go.MakeRect();
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Skip(1).ToArray())
            {
                if (c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform)
            {
                var cc = CreateTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
                cc.transform.localPosition = child.localPosition;
            }
            if (!source.activeSelf) go.SetActive(false);
            return go;
        }

        private static void CopyRect(RectTransform from, RectTransform to)
        {
            to.anchorMin = from.anchorMin; to.anchorMax = from.anchorMax; to.pivot = from.pivot;
            to.sizeDelta = from.sizeDelta; to.anchoredPosition3D = from.anchoredPosition3D;
        }
    }
}
