/*
 * Holds where a rod attaches, as an attachment kind plus an optional unique id of the attached
 * element, and gives two ways to hash it. The class hashes both values with a multiply-and-add,
 * while RodAttachmentSettingsComparer compares the same two values field by field and hashes them
 * with XOR. Collections built with the comparer therefore treat instances with equal values as
 * duplicates.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DirectShapeControl.Model.Hangers.Rods
{
    public class RodAttachmentSettings : ViewModelBase
    {
        public virtual RodAttachment Type { get; set; }

        /// <summary>
        /// With both the null default and NullValueHandling.Ignore, a null id is left out of the
        /// JSON output.
        /// </summary>
        [DefaultValue((string)null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        public virtual string AttachedToUniqueId { get; set; }

        public RodAttachmentSettings(RodAttachment type, string attachedTo)
        {
            Type = type;
            AttachedToUniqueId = attachedTo;
        }

        public RodAttachmentSettings()
        {
        }

        /// <summary>
        /// Returns a new instance holding the same two values, just as Clone does.
        /// </summary>
        public virtual RodAttachmentSettings GetDataModel()
        {
            return new RodAttachmentSettings(Type, AttachedToUniqueId);
        }

        public override int GetHashCode()
        {
            int hashCode = -366189655;
            // In the default unchecked context these multiplications wrap on overflow instead of
            // throwing.
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            // A null AttachedToUniqueId, as the default constructor leaves it, hashes as zero.
            hashCode = hashCode * -1521134295 + (AttachedToUniqueId?.GetHashCode() ?? 0);
            return hashCode;
        }

        public RodAttachmentSettings Clone()
        {
            return new RodAttachmentSettings(Type, AttachedToUniqueId);
        }
    }

    public class RodAttachmentSettingsComparer : IEqualityComparer<RodAttachmentSettings>
    {
        public bool Equals(RodAttachmentSettings x, RodAttachmentSettings y)
        {
            // Two nulls are equal here because they are the same reference, while a single null is
            // unequal to anything.
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;

            // The ids compare by ordinal string equality, so ids that differ only in case are
            // unequal.
            return x.Type == y.Type && x.AttachedToUniqueId == y.AttachedToUniqueId;
        }

        public int GetHashCode(RodAttachmentSettings obj)
        {
            if (obj is null)
                return 0;

            var typeHash = obj.Type.GetHashCode();
            // A null AttachedToUniqueId hashes as zero, matching Equals, which copes with a null id.
            var attachedHash = obj.AttachedToUniqueId?.GetHashCode() ?? 0;
            return typeHash ^ attachedHash;
        }
    }
}
