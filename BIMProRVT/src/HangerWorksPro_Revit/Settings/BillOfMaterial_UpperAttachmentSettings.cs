/*
 * Upper-attachment entry with a quantity, built only through the two-argument constructor. It
 * shows the quantity and the attachment text as TabItems. Equality and hashing use the attachment
 * text alone, so entries that differ only in Quantity compare equal.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.Settings
{
    public class BillOfMaterial_UpperAttachmentSettings : HangerManagerCountable, IPropertiesParsable
    {
        public string UpperAttachment { get; set; }

        /// <summary>
        /// Quantity goes to the base and the attachment text is stored here; this class has no
        /// parameterless constructor.
        /// </summary>
        public BillOfMaterial_UpperAttachmentSettings(int quantity, string upperAttachment)
        : base(quantity)
        {
            this.UpperAttachment = upperAttachment;
        }

        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>()
            {
                new TabItem("Upper Attachment Quantity", Quantity),
                new TabItem("Upper Attachment", UpperAttachment)
            };
        }

        public override bool Equals(object obj)
        {
            if(!(obj is BillOfMaterial_UpperAttachmentSettings upperAttachmentSettings)) { return false; }

            // base.Equals is not called, so Quantity is ignored here.
            return string.Equals(this.UpperAttachment, upperAttachmentSettings.UpperAttachment);
        }

        public override int GetHashCode()
        {
            // 437 plus the attachment hash, or 0 when the text is null, matching the text-only
            // Equals.
            return (19 * 23 + this.UpperAttachment?.GetHashCode()) ?? 0;
        }
    }
}
