/*
 * Records one pending change to a Revit element: its kind, new value and completion flag. Equality
 * matches only a SpoolManagerChange with the same element Id and ChangeType.
 */
using Autodesk.Revit.DB;
using ObroLix.Spools;

namespace ObroLix.HELPERS
{
    internal abstract class ElementChange
    {
        public Element Element { get; set; }
        public string ChangeType { get; set; }
        public object NewValue { get; set; }
        public bool IsCompleted { get; set; } = false;

        public override bool Equals(object obj)
        {
            if (!(obj is SpoolManagerChange change))
            {
                return false;
            }

            return Element.Id == change.Element.Id &&
                   ChangeType == change.ChangeType;
        }
    }
}
