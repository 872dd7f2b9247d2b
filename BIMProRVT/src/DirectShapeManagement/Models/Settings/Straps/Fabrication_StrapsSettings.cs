/*
 * Holds the four text fields of a strap hanger's fabrication row and turns them into labelled tab
 * items for display. Two rows count as equal when all four fields match, and the hash is built
 * from the same fields so that equality and hashing agree.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using System.Collections.Generic;

namespace DirectShapeManagement.Models.Settings.Straps
{
    /// <summary>
    /// Fabrication row for a strap hanger: its type, size, description and the elements it
    /// carries, exposed as labelled tab items.
    /// </summary>
    public class Fabrication_StrapsSettings : IPropertiesParsable
    {
        public string? Type { get; set; }
        public string? Size { get; set; }
        public string? Description { get; set; }
        public string? AssociatedElements { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            // Builds a new list on every call, always in the same order: type, size, description,
            // associated elements. A null field is passed to its TabItem unchanged.
            return new List<TabItem>
            {
                new TabItem("Strap Type", Type),
                new TabItem("Strap Size", Size),
                new TabItem("Strap Description", Description),
                new TabItem("Associated elements", AssociatedElements)
            };
        }

        public override bool Equals(object? obj)
        {
            // Strings are compared with ==, which is ordinal and case-sensitive. Two nulls count
            // as equal, and a null never equals an empty string.
            return obj is Fabrication_StrapsSettings settings &&
                   Type == settings.Type &&
                   Size == settings.Size &&
                   Description == settings.Description &&
                   AssociatedElements == settings.AssociatedElements;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap around on overflow instead of throwing,
            // because the running product can pass int.MaxValue.
            unchecked
            {
                // The seed is 19 and each field adds hash*23 plus its own hash, so field order
                // changes the result. With all fields null every term adds 0, giving 19*23^4 =
                // 5,316,979.
                int hashCode = 19;
                // A null field adds 0, which matches Equals treating two nulls as equal.
                hashCode = hashCode * 23 + (Type?.GetHashCode() ?? 0);
                hashCode = hashCode * 23 + (Size?.GetHashCode() ?? 0);
                hashCode = hashCode * 23 + (Description?.GetHashCode() ?? 0);
                return hashCode * 23 + (AssociatedElements?.GetHashCode() ?? 0);
            }
        }
    }
}
