/*
 * Wraps a non-null string as a value type with a cached rolling hash, so equality compares hashes
 * before strings. The hash is set by the constructor, or by the private Value setter when the
 * content serializer fills the value, and ToString and the implicit string conversion return the
 * stored text.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace NinjaCrash
{
    public struct StringId : IEquatable<StringId>
    {
        private int _hash;
        private string _value;

        public StringId(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            _hash = Hash(value);
            _value = value;
        }

        public override int GetHashCode()
        {
            return _hash;
        }

        [ContentSerializer(AllowNull = false, FlattenContent = true)]
        public string Value
        {
            get { return _value; }
            private set
            {
                // Recomputes the hash so deserialized ids compare equal to constructed ones with
                // the same text.
                _hash = Hash(value);
                _value = value;
            }
        }
        /// <summary>
        /// Folds each character as hash * 31 + c; for "ab" that gives 97 * 31 + 98 = 3105.
        /// </summary>
        private static int Hash(string value)
        {
            int hash = 0;
            foreach (char c in value)
                hash = hash * 31 + c;
            return hash;
        }

        public bool Equals(StringId other)
        {
            // A hash mismatch rejects most unequal ids without comparing the strings.
            bool ret = _hash == other.GetHashCode() && _value == other._value;
            return ret;
        }

        public static bool operator ==(StringId x, StringId y)
        {
            bool ret = x.Equals(y);
            return ret;
        }

        public static bool operator !=(StringId x, StringId y)
        {
            bool ret = !x.Equals(y);
            return ret;
        }

        public override bool Equals(object obj)
        {
            if (obj is StringId)
            {
                StringId other = (StringId)obj;

                bool ret = this.Equals(other);
                return ret;
            }

            return false;
        }

        public override string ToString()
        {
            return _value;
        }

        public static implicit operator string (StringId id)
        {
            return id._value;
        }
    }
}
