// Stand-in for Sirenix.Serialization: SerializationUtility writes any format as UTF-8 JSON through Newtonsoft.Json with Odin's member rules and type names for polymorphic values.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Sirenix.Serialization
{
    /// <summary>
    /// Only Binary is declared here, while Odin's DataFormat also has JSON and Nodes.
    /// </summary>
    public enum DataFormat { Binary }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute { }

    [Serializable]
    public struct SerializationData { }

    public static class SerializationUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new OdinMemberResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(T), settings));
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            if (bytes == null || bytes.Length == 0) return default(T);
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes), settings);
        }

        // Odin's rules: public fields and [SerializeField]/[OdinSerialize] fields, [OdinSerialize] properties,
        // nothing [NonSerialized] unless [OdinSerialize]; engine object references are left out.
        sealed class OdinMemberResolver : DefaultContractResolver
        {
            public OdinMemberResolver()
            {
                IgnoreSerializableInterface = true;
                IgnoreSerializableAttribute = true;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Assembly == typeof(UnityEngine.Object).Assembly) break;
                    chain.Insert(0, t);
                }
                var properties = new List<JsonProperty>();
                var names = new HashSet<string>();
                foreach (Type t in chain)
                {
                    foreach (MemberInfo member in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(member) || !names.Add(member.Name)) continue;
                        JsonProperty property = CreateProperty(member, memberSerialization);
                        property.Readable = true;
                        property.Writable = true;
                        property.Ignored = false;
                        properties.Add(property);
                    }
                }
                return properties;
            }

            static bool IsSerialized(MemberInfo member)
            {
                bool odin = member.IsDefined(typeof(OdinSerializeAttribute), true);
                Type type;
                if (member is FieldInfo field)
                {
                    if (field.IsLiteral || field.Name.Contains("<")) return false;
                    if (!odin && (field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true)))) return false;
                    type = field.FieldType;
                }
                else if (member is PropertyInfo prop)
                {
                    if (!odin || prop.GetIndexParameters().Length > 0 || !prop.CanRead || !prop.CanWrite) return false;
                    type = prop.PropertyType;
                }
                else return false;
                Type element = type.IsArray ? type.GetElementType()
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : type;
                return !typeof(UnityEngine.Object).IsAssignableFrom(element);
            }
        }
    }
}
