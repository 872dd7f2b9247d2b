/*
 * Records one selection change for the Select All Like history: the old and new selection ids with
 * an action, a name and a count. Instances are told apart only by a Guid created when each is
 * constructed.
 */
using Autodesk.Revit.DB;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;

namespace SelectAllLike_Revit
{
    internal class SelectAllLike_History : ISelectAllLike_History, IEquatable<SelectAllLike_History>
    {
        public string Action { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }

        public ICollection<ElementId> OldSelection { get; set; }

        public ICollection<ElementId> NewSelection { get; set; }

        public bool Equals(SelectAllLike_History other)
        {
            // A null other yields false, because comparing a Guid with a null Guid? is false.
            return this.Guid == other?.Guid;
        }

        public override bool Equals(object obj)
        {
            SelectAllLike_History history = obj as SelectAllLike_History;
            return history != null && this.Guid == history.Guid;
        }

        public override int GetHashCode()
        {
            int hashCode = 1088865688;

            // Each step multiplies the running hash by a constant and adds one field's hash. A
            // null string adds 0, and the new selection adds the collection object's own hash, not
            // one computed here from its ids.
            hashCode = hashCode * -1521134295 + this.Guid.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Action);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Name);
            hashCode = hashCode * -1521134295 + this.Count.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<ICollection<ElementId>>.Default.GetHashCode(this.NewSelection);
            return hashCode;
        }

        public System.Guid Guid { get; } = System.Guid.NewGuid();
    }
}
