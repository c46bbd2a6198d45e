// Stand-in for CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): plain value wrappers, no encryption.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
    {
        /// <summary>
        /// The toolkit's ObscuredInt keeps this encrypted under a crypto key. It has members such
        /// as RandomizeCryptoKey and GetEncrypted, and reports memory edits to
        /// ObscuredCheatingDetector. This struct holds only the plain value, so none of that
        /// happens.
        /// </summary>
        int value;
        ObscuredInt(int v) { value = v; }
        public static implicit operator ObscuredInt(int v) { return new ObscuredInt(v); }
        public static implicit operator int(ObscuredInt o) { return o.value; }
        public static ObscuredInt operator ++(ObscuredInt o) { return new ObscuredInt(o.value + 1); }
        public static ObscuredInt operator --(ObscuredInt o) { return new ObscuredInt(o.value - 1); }
        public int CompareTo(ObscuredInt other) { return value.CompareTo(other.value); }
        public bool Equals(ObscuredInt other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>
    {
        float value;
        ObscuredFloat(float v) { value = v; }
        public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat(v); }
        public static implicit operator float(ObscuredFloat o) { return o.value; }
        public static ObscuredFloat operator ++(ObscuredFloat o) { return new ObscuredFloat(o.value + 1); }
        public static ObscuredFloat operator --(ObscuredFloat o) { return new ObscuredFloat(o.value - 1); }
        public int CompareTo(ObscuredFloat other) { return value.CompareTo(other.value); }
        public bool Equals(ObscuredFloat other) { return value.Equals(other.value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat o && Equals(o); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
    }

    [Serializable]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>
    {
        double value;
        ObscuredDouble(double v) { value = v; }
        public static implicit operator ObscuredDouble(double v) { return new ObscuredDouble(v); }
        public static implicit operator double(ObscuredDouble o) { return o.value; }
        public static ObscuredDouble operator ++(ObscuredDouble o) { return new ObscuredDouble(o.value + 1); }
        public static ObscuredDouble operator --(ObscuredDouble o) { return new ObscuredDouble(o.value - 1); }
        public bool Equals(ObscuredDouble other) { return value.Equals(other.value); }
        public override bool Equals(object obj) { return obj is ObscuredDouble o && Equals(o); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredByte : IEquatable<ObscuredByte>
    {
        byte value;
        ObscuredByte(byte v) { value = v; }
        public static implicit operator ObscuredByte(byte v) { return new ObscuredByte(v); }
        public static implicit operator byte(ObscuredByte o) { return o.value; }
        public static ObscuredByte operator ++(ObscuredByte o) { return new ObscuredByte((byte)(o.value + 1)); }
        public static ObscuredByte operator --(ObscuredByte o) { return new ObscuredByte((byte)(o.value - 1)); }
        public bool Equals(ObscuredByte other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredByte o && Equals(o); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        bool value;
        ObscuredBool(bool v) { value = v; }
        public static implicit operator ObscuredBool(bool v) { return new ObscuredBool(v); }
        public static implicit operator bool(ObscuredBool o) { return o.value; }
        public bool Equals(ObscuredBool other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredBool o && Equals(o); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }
}
