/*
 * Pairs an enum value with the description text taken from that value. Equality and hashing use
 * only Value, so two viewers with the same value are equal even if their Description strings
 * differ.
 */
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;

namespace ObroLix.HELPERS.Views
{
    public class EnumViewer<T> : IEquatable<EnumViewer<T>> where T : Enum
    {
        public T Value { get; set; }
        public string Description { get; set; }

        public EnumViewer()
        {
        }

        public EnumViewer(T enumValue)
        {
            Value = enumValue;
            // The description is filled only by this constructor. The parameterless one leaves
            // both properties at their defaults.
            Description = EnumExtensions.GetDescription(this.Value);
        }

        public EnumViewer<T> CloneEnumViewer()
        {
            // The clone recomputes Description from Value rather than copying the current text.
            return new EnumViewer<T>(Value);
        }

        public override bool Equals(object obj) => Equals(obj as EnumViewer<T>);
        /// <summary>
        /// Compares only Value through the default comparer for T.
        /// </summary>
        public bool Equals(EnumViewer<T> other) => other != null && EqualityComparer<T>.Default.Equals(Value, other.Value);
        public override int GetHashCode() => -1937169414 + EqualityComparer<T>.Default.GetHashCode(Value);

        /// <summary>
        /// The default comparer handles null on either side before calling Equals, so comparing two
        /// nulls gives true.
        /// </summary>
        public static bool operator ==(EnumViewer<T> left, EnumViewer<T> right) => EqualityComparer<EnumViewer<T>>.Default.Equals(left, right);
        public static bool operator !=(EnumViewer<T> left, EnumViewer<T> right) => !(left == right);
    }
}
