// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt, ObscuredLong and ObscuredString: plain values that convert to and from their base types and read and write as plain JSON values.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
    {
        /// <summary>
        /// The value is held here as it is, with no encryption and no cheating detection, where the
        /// toolkit keeps each obscured value encrypted with a crypto key and can report changes
        /// made to it in memory.
        /// </summary>
        readonly int value;

        ObscuredInt(int p_value) { value = p_value; }

        public static implicit operator ObscuredInt(int p_value) { return new ObscuredInt(p_value); }
        public static implicit operator int(ObscuredInt p_value) { return p_value.value; }

        public bool Equals(ObscuredInt p_other) { return value == p_other.value; }
        public override bool Equals(object p_obj) { return p_obj is ObscuredInt && Equals((ObscuredInt)p_obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format, IFormatProvider provider) { return value.ToString(format, provider); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredLong : IEquatable<ObscuredLong>, IFormattable
    {
        readonly long value;

        ObscuredLong(long p_value) { value = p_value; }

        public static implicit operator ObscuredLong(long p_value) { return new ObscuredLong(p_value); }
        public static implicit operator long(ObscuredLong p_value) { return p_value.value; }

        public bool Equals(ObscuredLong p_other) { return value == p_other.value; }
        public override bool Equals(object p_obj) { return p_obj is ObscuredLong && Equals((ObscuredLong)p_obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format, IFormatProvider provider) { return value.ToString(format, provider); }
    }

    // A class, as in the toolkit: a null string converts to a null ObscuredString and back.
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        readonly string value;

        ObscuredString(string p_value) { value = p_value; }

        public static implicit operator ObscuredString(string p_value) { return p_value == null ? null : new ObscuredString(p_value); }
        public static implicit operator string(ObscuredString p_value) { return ReferenceEquals(p_value, null) ? null : p_value.value; }

        public static bool operator ==(ObscuredString a, ObscuredString b) { return (string)a == (string)b; }
        public static bool operator !=(ObscuredString a, ObscuredString b) { return (string)a != (string)b; }

        public bool Equals(ObscuredString p_other) { return !ReferenceEquals(p_other, null) && value == p_other.value; }
        public override bool Equals(object p_obj) { return Equals(p_obj as ObscuredString); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value; }
    }

    internal class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type p_type)
        {
            return p_type == typeof(ObscuredInt) || p_type == typeof(ObscuredLong) || p_type == typeof(ObscuredString);
        }

        public override void WriteJson(JsonWriter p_writer, object p_value, JsonSerializer p_serializer)
        {
            if (p_value is ObscuredInt) p_writer.WriteValue((int)(ObscuredInt)p_value);
            else if (p_value is ObscuredLong) p_writer.WriteValue((long)(ObscuredLong)p_value);
            else p_writer.WriteValue((string)(ObscuredString)p_value);
        }

        public override object ReadJson(JsonReader p_reader, Type p_type, object p_existing, JsonSerializer p_serializer)
        {
            object v = p_reader.Value;
            if (p_type == typeof(ObscuredString)) return (ObscuredString)(v == null ? null : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            if (p_type == typeof(ObscuredLong)) return (ObscuredLong)(v == null ? 0L : Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture));
            return (ObscuredInt)(v == null ? 0 : Convert.ToInt32(v, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
