// Stand-in for UnityEngine.JsonUtility: Newtonsoft.Json with Unity's field rules (public or [SerializeField] fields of serializable types, no properties, no [NonSerialized], no UnityEngine.Object references, no dictionaries or nested generics) and ISerializationCallbackReceiver calls. Extra for Resources and the host: FromAssetJsonOverwrite fills an asset or scene object as the editor's data would (also Odin fields, "$type" for polymorphic values, references to other assets as Resources paths or inline ScriptableObjects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(false),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            MaxDepth = 64
        };

        static readonly JsonSerializerSettings assetSettings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(true),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto,
            MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            SerializationBinder = new TypeByName(),
            MaxDepth = 64
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            UnityFieldResolver.depth = 0;
            var serializer = JsonSerializer.Create(settings);
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                // An array or List passed in is written here as a JSON array, such as [1,2];
                // Unity's JsonUtility serializes only objects at the top level and gives "{}" for
                // an array or List.
                serializer.Serialize(writer, obj);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            // A top-level JSON array is read into an array or List type here; Unity throws an
            // ArgumentException, because the JSON must represent an object type.
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static void FromAssetJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            JsonConvert.PopulateObject(json, objectToOverwrite, assetSettings);
        }

        // A ScriptableObject as Unity loads one: fields first, then Awake and OnEnable.
        internal static ScriptableObject LoadScriptableObject(Type type, string name, Action<ScriptableObject> fill)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = name ?? "";
            fill(so);
            Placeholders.FillData(so);
            EngineLoop.RegisterScriptableObject(so);
            EngineLoop.CallMessage(so, "Awake", null);
            EngineLoop.CallMessage(so, "OnEnable", null);
            return so;
        }

        internal static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(name);
                if (t != null) return t;
            }
            return null;
        }

        sealed class TypeByName : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName) =>
                assemblyName == null ? FindType(typeName) ?? base.BindToType(null, typeName) : base.BindToType(assemblyName, typeName);
        }

        // An asset reference: a Resources path, or an inline ScriptableObject ("$type" or "m_Script" names a subclass, "m_Name" its name).
        sealed class AssetReference : JsonConverter
        {
            public override bool CanWrite => false;
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.String) return Resources.Load((string)token, objectType);
                if (token.Type != JTokenType.Object || !typeof(ScriptableObject).IsAssignableFrom(objectType)) return null;
                var data = (JObject)token;
                string typeName = (string)(data["$type"] ?? data["m_Script"]);
                Type type = typeName == null ? objectType : FindType(typeName);
                if (type == null || type.IsAbstract || !objectType.IsAssignableFrom(type))
                    throw new JsonSerializationException("No ScriptableObject class '" + typeName + "' for " + objectType.Name);
                data.Remove("$type");
                return LoadScriptableObject(type, (string)data["m_Name"], so =>
                {
                    using (JsonReader fields = data.CreateReader()) serializer.Populate(fields, so);
                });
            }
        }

        sealed class UnityFieldResolver : DefaultContractResolver
        {
            [ThreadStatic] internal static int depth;

            static readonly AssetReference assetReference = new AssetReference();
            readonly bool asset;

            public UnityFieldResolver(bool asset)
            {
                this.asset = asset;
                IgnoreSerializableInterface = true;
                IgnoreSerializableAttribute = true;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (IsLeaf(objectType) || IsCollection(objectType) || objectType.IsArray || IsFramework(objectType))
                    return base.CreateContract(objectType);
                return CreateObjectContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.OnSerializingCallbacks.Add((o, c) => depth++);
                contract.OnSerializedCallbacks.Add((o, c) => depth--);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    // Engine and library base classes (Object, MonoBehaviour, ScriptableObject ...) carry no serialized data here.
                    if (typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly) break;
                    chain.Insert(0, t);
                }
                var properties = new List<JsonProperty>();
                var names = new HashSet<string>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!(asset ? IsAssetField(field) : IsSerializedField(field)) || !names.Add(field.Name)) continue;
                        JsonProperty property = CreateProperty(field, memberSerialization);
                        property.PropertyName = field.Name;
                        property.Readable = true;
                        property.Writable = true;
                        property.Ignored = false;
                        property.ValueProvider = new UnityValue(property.ValueProvider, field.FieldType);
                        if (asset && typeof(Object).IsAssignableFrom(field.FieldType)) property.Converter = assetReference;
                        if (asset && IsCollection(field.FieldType) && typeof(Object).IsAssignableFrom(ElementType(field.FieldType))) property.ItemConverter = assetReference;
                        properties.Add(property);
                    }
                }
                return properties;
            }

            // Like Unity, a null string, list or array is written empty and a null serializable class as a new instance (10 levels deep at most).
            sealed class UnityValue : IValueProvider
            {
                readonly IValueProvider inner;
                readonly Type type;

                public UnityValue(IValueProvider inner, Type type)
                {
                    this.inner = inner;
                    this.type = type;
                }

                public void SetValue(object target, object value) => inner.SetValue(target, value);

                public object GetValue(object target)
                {
                    object value = inner.GetValue(target);
                    if (value != null) return value;
                    if (type == typeof(string)) return "";
                    if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                    if (IsCollection(type) || (depth < 10 && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
                        return Activator.CreateInstance(type, true);
                    return null;
                }
            }

            static bool IsSerializedField(FieldInfo field)
            {
                if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized) return false;
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) return false;
                if (field.Name.Contains("<")) return false;
                return IsSerializableType(field.FieldType, true);
            }

            // What Unity and Odin fill from an asset: also fields marked [OdinSerialize], and fields of any type but delegates.
            static bool IsAssetField(FieldInfo field)
            {
                if (field.IsInitOnly || field.IsLiteral || field.Name.Contains("<")) return false;
                bool odin = field.GetCustomAttributes(true).Any(a => a.GetType().Name == "OdinSerializeAttribute");
                if (field.IsNotSerialized && !odin) return false;
                if (!field.IsPublic && !odin && !field.IsDefined(typeof(SerializeField), true)) return false;
                return !typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.FieldType.IsPointer;
            }

            static bool IsSerializableType(Type t, bool allowCollection)
            {
                if (IsLeaf(t)) return true;
                if (typeof(Object).IsAssignableFrom(t)) return false;
                if (IsCollection(t)) return allowCollection && IsSerializableType(ElementType(t), false);
                if (t.IsGenericType || t.IsAbstract || t.IsInterface || t.IsArray || t.IsPointer) return false;
                if (IsFramework(t)) return false;
                if (t.IsValueType && t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine") return true;
                return (t.Attributes & TypeAttributes.Serializable) != 0;
            }

            static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

            static bool IsFramework(Type t) => t == typeof(object) || (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.")));

            static bool IsCollection(Type t) =>
                (t.IsArray && t.GetArrayRank() == 1) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

            static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
