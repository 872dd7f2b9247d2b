// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Workset
    {
        public WorksetId Id { get; internal set; } = WorksetId.InvalidWorksetId;

        internal WorksetKind Kind { get; set; } = WorksetKind.UserWorkset;

        /// <summary>
        /// Always true in this stub; in Revit this becomes false once the workset no longer exists.
        /// </summary>
        public bool IsValidObject => true;
    }

    /// <summary>Compares by value.</summary>
    public class WorksetId : IEquatable<WorksetId>
    {
        public WorksetId(int id)
        {
            IntegerValue = id;
        }

        public static WorksetId InvalidWorksetId { get; } = new WorksetId(-1);

        public int IntegerValue { get; }

        public bool Equals(WorksetId other) => other is not null && other.IntegerValue == IntegerValue;

        public override bool Equals(object obj) => Equals(obj as WorksetId);

        public override int GetHashCode() => IntegerValue;

        public static bool operator ==(WorksetId a, WorksetId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(WorksetId a, WorksetId b) => !(a == b);
    }

    /// <summary>The worksets of a document, of the kinds asked for.</summary>
    public class FilteredWorksetCollector : IEnumerable<Workset>
    {
        private readonly Document _document;
        private readonly List<WorksetKind> _kinds = new List<WorksetKind>();

        public FilteredWorksetCollector(Document document)
        {
            _document = document;
        }

        public FilteredWorksetCollector OfKind(WorksetKind kind)
        {
            _kinds.Add(kind);
            return this;
        }

        public IEnumerator<Workset> GetEnumerator() =>
            _document.Worksets.Where(w => _kinds.Count == 0 || _kinds.Contains(w.Kind)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
