/*
 * Immutable registry value record. Equality ignores case in the key, value name and value text but
 * requires the same value kind, so entries work in hash-based sets such as the one ValueEnumerator
 * uses.
 */
using Microsoft.Win32;
using System;

namespace Check.R.Crawlers.Fix
{
    public class RegistryEntry : IEquatable<RegistryEntry>
    {
        public RegistryEntry(string key, string valueName, RegistryValueKind valueKind, string value)
        {
            Key = key;
            ValueName = valueName;
            ValueKind = valueKind;
            Value = value;
        }

        public string Key { get; }

        public string ValueName { get; }

        public RegistryValueKind ValueKind { get; }

        public string Value { get; }

        public bool Equals(RegistryEntry other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return String.Equals(Key, other.Key, StringComparison.OrdinalIgnoreCase) &&
                   String.Equals(ValueName, other.ValueName, StringComparison.OrdinalIgnoreCase) &&
                   String.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase) &&
                   ValueKind == other.ValueKind;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact-type check means an instance of a subclass never equals a RegistryEntry.
            if (obj.GetType() != this.GetType())
                return false;

            return Equals((RegistryEntry)obj);
        }

        public override int GetHashCode()
        {
            // The hash uses the same case-insensitive comparer as Equals, so entries that differ
            // only in case hash alike. Null strings contribute 0, and unchecked lets the
            // multiply-by-397 mixing wrap on overflow.
            unchecked
            {
                var hashCode = (Key != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Key) : 0);
                hashCode = (hashCode * 397) ^ (ValueName != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(ValueName) : 0);
                hashCode = (hashCode * 397) ^ (Value != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Value) : 0);
                hashCode = (hashCode * 397) ^ (int)ValueKind;
                return hashCode;
            }
        }
    }
}
