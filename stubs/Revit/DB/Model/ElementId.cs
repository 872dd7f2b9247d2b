// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>Compares by value.</summary>
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public static ElementId InvalidElementId { get; } = new ElementId(-1L);

        public ElementId(long id) { Value = id; }

        public ElementId(int id) : this((long)id) { }

        public ElementId(BuiltInCategory category) : this((long)category) { }

        public ElementId(BuiltInParameter parameter) : this((long)parameter) { }

        public long Value { get; }

        public int IntegerValue => (int)Value;

        public bool Equals(ElementId other) => other is not null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => Value.GetHashCode();

        public int CompareTo(ElementId other) => other is null ? 1 : Value.CompareTo(other.Value);

        public override string ToString() => Value.ToString();

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }
}
