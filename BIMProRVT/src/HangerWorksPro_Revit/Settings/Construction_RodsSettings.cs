/*
 * Holds one rod's construction settings and lists them as label and value tabs for display.
 * Equality looks only at the rod's size, length, extension and center span.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.Settings
{
    public class Construction_RodsSettings : IPropertiesParsable
    {
        public int Rod { get; set; }
        public string Size { get; set; }
        public string UpperAttachment { get; set; }
        public string UpperAttachmentDescription { get; set; }
        public string Length { get; set; }
        public string Extension { get; set; }
        public string CenterRodSpan { get; set; }
        /// <summary>
        /// Upper attachment values are listed last, after the rod's dimensions.
        /// </summary>
        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>
            {
                new TabItem("Rod", Rod),
                new TabItem("Rod Size", Size),
                new TabItem("Rod Length", Length),
                new TabItem("Rod Extension", Extension),
                new TabItem("Center Rod Span", CenterRodSpan),
                new TabItem("Construction Upper Attachment", UpperAttachment),
                new TabItem("Construction Upper Attachment Description", UpperAttachmentDescription),
            };
        }
        /// <summary>
        /// The Rod number and both upper attachment fields are ignored, so two rods with the same
        /// dimensions but different attachments compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var value = obj as Construction_RodsSettings;
            if (value == null)
            { return false; }
            else
            {
                return string.Equals(Size, value.Size)
                    && string.Equals(Length, value.Length)
                    && string.Equals(CenterRodSpan, value.CenterRodSpan)
                    && string.Equals(Extension, value.Extension);
            }
        }

        /// <summary>
        /// Uses only the four fields Equals compares, so settings that Equals treats as equal hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            return hash * 23 + Size?.GetHashCode() ?? 0
                ^ hash * 23 + Length?.GetHashCode() ?? 0
                ^ hash * 23 + CenterRodSpan?.GetHashCode() ?? 0
                ^ hash * 23 + Extension?.GetHashCode() ?? 0;
        }
    }
}
