/*
 * Holds one wire's construction values as a number plus text fields, and lists them as labelled
 * TabItems. Equality and hashing cover only the six text fields and leave out Wire, so two wires
 * with the same dimensions and attachments compare equal.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using System.Collections.Generic;

namespace DirectShapeManagement.Models.Settings
{
    public class Construction_WiresSettings : IPropertiesParsable
    {
        public int Wire { get; set; }
        public string Size { get; set; }
        public string UpperAttachment { get; set; }
        public string UpperAttachmentDescription { get; set; }
        public string Length { get; set; }
        public string Extension { get; set; }
        public string CenterWireSpan { get; set; }

        /// <summary>
        /// The order here differs from the property order: the two upper-attachment entries come
        /// last.
        /// </summary>
        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>
            {
                new TabItem("Wire", Wire),
                new TabItem("Wire Size", Size),
                new TabItem("Wire Length", Length),
                new TabItem("Wire Extension", Extension),
                new TabItem("Center Wire Span", CenterWireSpan),
                new TabItem("Wire Upper Attachment", UpperAttachment),
                new TabItem("Wire Upper Attachment Description", UpperAttachmentDescription)
            };
        }

        public override bool Equals(object? obj)
        {
            return obj is Construction_WiresSettings settings &&
                   Size == settings.Size &&
                   UpperAttachment == settings.UpperAttachment &&
                   UpperAttachmentDescription == settings.UpperAttachmentDescription &&
                   Length == settings.Length &&
                   Extension == settings.Extension &&
                   CenterWireSpan == settings.CenterWireSpan;
        }

        public override int GetHashCode()
        {
            int hashCode = 19;
            unchecked
            {
                // Only the first non-null field in this chain contributes. For example, if Size is
                // null and UpperAttachment is "A", the hash is 437 + "A".GetHashCode(). If every
                // field is null, the hash is 0. Equal objects still get equal hashes, because the
                // same field decides the result for both.
                hashCode = (hashCode * 23 + Size?.GetHashCode())
                    ?? (hashCode * 23 + UpperAttachment?.GetHashCode())
                    ?? (hashCode * 23 + UpperAttachmentDescription?.GetHashCode())
                    ?? (hashCode * 23 + Length?.GetHashCode())
                    ?? (hashCode * 23 + Extension?.GetHashCode())
                    ?? (hashCode * 23 + CenterWireSpan?.GetHashCode())
                    ?? 0;
            }
            return hashCode;
        }
    }
}
