// Stand-in for Unity's serializer as Instantiate uses it: clones an object tree and its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly Assembly engineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Odin's fields count even when Unity's serializer skips them ([NonSerialized, OdinSerialize]): Odin keeps their data.
        internal static bool IsSerialized(FieldInfo f)
        {
            bool odin = Attribute.GetCustomAttributes(f).Any(a => a.GetType().Name == "OdinSerializeAttribute");
            return !f.IsStatic && (!f.IsNotSerialized || odin) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || odin);
        }

        // The fields a clone copies: serialized fields of the game's types, every field of a stand-in's own types.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(GameObject) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly == engineAssembly ? !f.IsInitOnly : IsSerialized(f)) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation, bool worldSpace)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var plainMap = new Dictionary<Object, Object>();
                // Every field that is not readonly is copied here, private and [NonSerialized]
                // ones too, while Unity's Instantiate of a plain asset such as a ScriptableObject
                // copies only its serialized fields.
                foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(copy, CopyValue(f.GetValue(original), plainMap, 0));
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) EngineLoop.RegisterScriptableObject(so);
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject root = CreateTree(sourceGo, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component src && !(src is Transform))
                    foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(pair.Value, CopyValue(f.GetValue(src), map, 0));
            root.name = sourceGo.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null) t.SetParent(parent, worldSpace);
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            foreach (GameObject g in root.Hierarchy().ToArray())
                foreach (Component c in g.components.ToArray())
                    EngineLoop.ComponentAdded(c);
            return original is GameObject ? root : map[original];
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) yield return f;
        }

        static GameObject CreateTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            Transform st = source.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            var srt = (RectTransform)st;
            var rt = (RectTransform)t;
            rt.anchorMin = srt.anchorMin;
            rt.anchorMax = srt.anchorMax;
            rt.pivot = srt.pivot;
            rt.sizeDelta = srt.sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children.ToArray())
            {
                GameObject childCopy = CreateTree(child.gameObject, map);
                childCopy.transform.SetParent(t, false);
            }
            return go;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Delegate _: return null;
            }
            Type type = value.GetType();
            // Values nested more than eight levels down are shared with the original rather than
            // copied, while Unity copies serialized data down to its own depth limit of ten.
            if (type.IsPrimitive || type.IsEnum || depth > 8) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && value is IList list && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (type.IsGenericType && value is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            if (type.IsValueType) return value;
            // An object whose class lacks [Serializable] is shared with the original here, while
            // Unity does not serialize such a field, so its clone keeps the value its own
            // initializer gives.
            if (!type.IsSerializable) return value;
            object instance = RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && !f.IsInitOnly)
                        f.SetValue(instance, IsSerialized(f) ? CopyValue(f.GetValue(value), map, depth + 1) : f.GetValue(value));
            return instance;
        }
    }
}
