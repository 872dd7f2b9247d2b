/*
 * Holds where a hanger rod attaches, as an attachment kind plus the unique id of the element it is
 * attached to, and offers copying, resetting and hashing of that pair.
 * RodAttachmentSettingsComparer gives value equality over the same two fields, so two distinct
 * instances with equal kind and id match.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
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
        /// On write a null id is left out of the JSON; on read a missing id is filled with null.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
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
        /// Always builds a plain RodAttachmentSettings, so calling it on a subclass keeps only
        /// these two fields and drops the derived type.
        /// </summary>
        public virtual RodAttachmentSettings GetDataModel()
        {
            RodAttachmentSettings settings = new()
            {
                Type = this.Type,
                AttachedToUniqueId = this.AttachedToUniqueId,
            };
            return settings;
        }

        public void ResetToNearestStructure()
        {
            this.Type = RodAttachment.NEAREST_STRUCTURE;
            this.AttachedToUniqueId = Constants.INVALID_GUID;
        }
        public override int GetHashCode()
        {
            int hashCode = -366189655;
            hashCode = (hashCode * -1521134295) + this.Type.GetHashCode();
            hashCode = (hashCode * -1521134295) + (this.AttachedToUniqueId?.GetHashCode() ?? 0);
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
            if (ReferenceEquals(x, y))
                return true;

            if (x == null || y == null)
                return false;
            

            // Ids compare by string value, and two null ids count as equal.
            return x.Type == y.Type && x.AttachedToUniqueId == y.AttachedToUniqueId;
        }

        public int GetHashCode(RodAttachmentSettings obj)
        {
            if (obj == null)
                return 0;

            int hashType = obj.Type.GetHashCode();
            int hashUniqueId = obj.AttachedToUniqueId?.GetHashCode() ?? 0;

            // XOR of the two field hashes; a null id adds 0, so the result is then just the kind's
            // hash.
            return hashType ^ hashUniqueId;
        }
    }
}
