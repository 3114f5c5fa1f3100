// Stand-in for the scene data no scene here holds: serialized fields get Unity's defaults, and a null reference to an engine object a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        // Placeholders are made this many levels deep (a placeholder's own fields count as the next level).
        public static int MaxDepth = 3;
        public static bool Enabled = true;

        static int depth;
        static readonly Assembly engineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Cloner.IsSerialized(f)) list.Add(f);
            return fieldCache[type] = list;
        }

        internal static void Fill(Component c)
        {
            if (!Enabled || c is Transform) return;
            depth++;
            try
            {
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                    if (f.GetValue(c) == null)
                        f.SetValue(c, MakeDefault(f.FieldType, f.Name, c.gameObject, 0));
                    else if (IsDataStruct(f.FieldType))
                        f.SetValue(c, FillData(f.GetValue(c), c.gameObject, 0));
            }
            finally { depth--; }
        }

        // A new ScriptableObject's serialized fields get Unity's defaults too (empty strings, arrays, lists), but no placeholder assets.
        internal static void FillData(ScriptableObject so)
        {
            foreach (FieldInfo f in SerializedFields(so.GetType()))
                if (f.GetValue(so) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(so, MakeDefault(f.FieldType, f.Name, null, 0));
        }

        static object MakeDefault(Type type, string name, GameObject owner, int nesting)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
            if (typeof(Object).IsAssignableFrom(type)) return depth <= MaxDepth ? Blank(type, name, owner) : null;
            if (type.IsSerializable && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null && nesting < 4
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type))
                return FillData(Activator.CreateInstance(type), owner, nesting);
            return null;
        }

        // A serializable struct of the game's own: Unity serializes it in place, so its arrays, lists and strings are never null either.
        static bool IsDataStruct(Type type) => type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.IsSerializable && type.Assembly != engineAssembly;

        static object FillData(object instance, GameObject owner, int nesting)
        {
            foreach (FieldInfo f in SerializedFields(instance.GetType()))
            {
                object value = f.GetValue(instance);
                if (value == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(instance, MakeDefault(f.FieldType, f.Name, owner, nesting + 1));
                else if (value != null && nesting < 4 && IsDataStruct(f.FieldType))
                    f.SetValue(instance, FillData(value, owner, nesting + 1));
            }
            return instance;
        }

        // A blank object of the type: a child GameObject (with the component) or a blank engine asset; the game's own data assets stay unset.
        // Placeholders of the game's own components start inactive, as a scene's unshown panels and prefabs do.
        static Object Blank(Type type, string name, GameObject owner)
        {
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                if (type.Assembly != engineAssembly) go.SetActive(false);
                return type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
