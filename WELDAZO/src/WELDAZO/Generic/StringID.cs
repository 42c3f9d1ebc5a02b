using System;

namespace WELDAZO.Generic
{
    /// <summary>
    /// A string used as an identifier (character names, uniform ids). It converts to and from
    /// string both ways and compares by ordinal value; the default value holds no string and is
    /// empty.
    /// </summary>
    public struct StringID : IEquatable<StringID>
    {
        private readonly string _value;

        public StringID(string value)
        {
            _value = value;
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(_value);
        }

        public bool Equals(StringID other)
        {
            return string.Equals(_value, other._value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is StringID && Equals((StringID)obj);
        }

        public override int GetHashCode()
        {
            return _value == null ? 0 : _value.GetHashCode();
        }

        public override string ToString()
        {
            return _value;
        }

        public static bool operator ==(StringID a, StringID b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(StringID a, StringID b)
        {
            return !a.Equals(b);
        }

        public static implicit operator StringID(string value)
        {
            return new StringID(value);
        }

        public static implicit operator string(StringID id)
        {
            return id._value;
        }
    }
}
