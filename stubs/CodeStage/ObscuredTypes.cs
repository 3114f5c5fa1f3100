// Stand-in for CodeStage.AntiCheat.ObscuredTypes: structs holding the plain value (no cipher), converting both ways and saved as the plain value.
using System;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
    {
        /// <summary>
        /// Unity saves this single plain field here, while the library's structs serialize an
        /// encrypted value together with its crypto key.
        /// </summary>
        [SerializeField] private int value;

        private ObscuredInt(int value) { this.value = value; }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.value;

        public bool Equals(ObscuredInt other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredInt other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value.ToString();
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredLong : IEquatable<ObscuredLong>, IFormattable
    {
        [SerializeField] private long value;

        private ObscuredLong(long value) { this.value = value; }

        public static implicit operator ObscuredLong(long value) => new ObscuredLong(value);
        public static implicit operator long(ObscuredLong value) => value.value;

        public bool Equals(ObscuredLong other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredLong other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value.ToString();
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
    {
        [SerializeField] private float value;

        private ObscuredFloat(float value) { this.value = value; }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value.value;

        public bool Equals(ObscuredFloat other) => value.Equals(other.value);
        public override bool Equals(object obj) => obj is ObscuredFloat other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value.ToString();
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        [SerializeField] private bool value;

        private ObscuredBool(bool value) { this.value = value; }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value.value;

        // No cipher here, so there is no key to change.
        public void RandomizeCryptoKey() { }

        public bool Equals(ObscuredBool other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredBool other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    // Writes each obscured type as its plain JSON value and reads it back from one.
    internal sealed class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredLong) ||
            objectType == typeof(ObscuredFloat) || objectType == typeof(ObscuredBool);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            switch (value)
            {
                case ObscuredInt i: writer.WriteValue((int)i); break;
                case ObscuredLong l: writer.WriteValue((long)l); break;
                case ObscuredFloat f: writer.WriteValue((float)f); break;
                case ObscuredBool b: writer.WriteValue((bool)b); break;
                default: writer.WriteNull(); break;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return Activator.CreateInstance(objectType);
            if (objectType == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
            if (objectType == typeof(ObscuredLong)) return (ObscuredLong)Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
            if (objectType == typeof(ObscuredFloat)) return (ObscuredFloat)Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
            return (ObscuredBool)Convert.ToBoolean(reader.Value, CultureInfo.InvariantCulture);
        }
    }
}
