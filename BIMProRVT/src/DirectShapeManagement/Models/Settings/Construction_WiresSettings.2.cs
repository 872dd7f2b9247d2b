/*
 * Construction row for a wire: an integer wire value plus six text fields. `GetValues` supplies
 * them as labelled `TabItem` values, and `Equals` and `GetHashCode` treat two rows as equal when
 * all seven fields match.
 */
using System;
using System.Collections.Generic;

using DirectShapeManagement.ViewModels;

using ZalraVel.Excel;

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

        public IEnumerable<TabItem> GetValues()
        {
            // The display order is not the declaration order: length, extension and center span
            // come before the two upper-attachment fields.
            return new List<TabItem>
                       {
                           new TabItem("Wire", Wire), 
                           new TabItem("Wire Size", Size), 
                           new TabItem("Wire Length", Length), 
                           new TabItem("Wire Extension", Extension), 
                           new TabItem("Center Wire Span", CenterWireSpan), 
                           new TabItem("Wire Upper Attachment", UpperAttachment), 
                           new TabItem("Wire Upper Attachment Description", UpperAttachmentDescription),
                       };
        }

        #region Equality operators.

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var wire = obj as Construction_WiresSettings;
            if (wire == null)
                return false;

            // Uses ordinal `string.Equals`, so two nulls count as equal and a difference in case
            // does not.
            return Wire.Equals(wire.Wire) &&
                   string.Equals(Size, wire.Size) &&
                   string.Equals(UpperAttachment, wire.UpperAttachment) &&
                   string.Equals(UpperAttachmentDescription, wire.UpperAttachmentDescription) &&
                   string.Equals(Length, wire.Length) &&
                   string.Equals(Extension, wire.Extension) &&
                   string.Equals(CenterWireSpan, wire.CenterWireSpan);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // `^` binds tighter than `??`, so the first operand is (437 + Wire hash) XOR (437
                // + Size hash). That operand is null whenever `Size` is null. The chain then falls
                // back to the first non-null field among `UpperAttachment`,
                // `UpperAttachmentDescription`, `Length`, `Extension` and `CenterWireSpan`, and to
                // 0 if all are null. Example: `Wire` 5 and `Size` "DW2" give 442 XOR (437 + hash
                // of "DW2").
                return (19 * 23 + Wire.GetHashCode()) ^
                       (19 * 23 + Size?.GetHashCode()) ??
                       (19 * 23 + UpperAttachment?.GetHashCode()) ??
                       (19 * 23 + UpperAttachmentDescription?.GetHashCode()) ??
                       (19 * 23 + Length?.GetHashCode()) ??
                       (19 * 23 + Extension?.GetHashCode()) ??
                       (19 * 23 + CenterWireSpan?.GetHashCode()) ?? 0;
            }
        }

        #endregion
    }
}
