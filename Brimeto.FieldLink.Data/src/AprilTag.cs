/*
 * Models a tag keyed by a string TagId and builds it through two Create factories that share
 * ValidateParameters. The Guid overload first refuses the default Guid and then hands the id to
 * the DataEntity base constructor. The other overload leaves identity to the parameterless
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class AprilTag : DataEntity
    {
        public AprilTag()
        {
        }

        [JsonConstructor]
        public AprilTag(Guid id)
            : base(id)
        {
        }

        public string TagId { get; set; }

        public IEnumerable<AprilTagMeasurement> AprilTagMeasurements { get; internal set; }

        public static AprilTag Create(string tagId)
        {
            ValidateParameters(tagId);

            return new AprilTag { TagId = tagId };
        }

        public static AprilTag Create(Guid id, string tagId)
        {
            if (id == default)
            {
                throw new ArgumentNullException(nameof(id));
            }

            ValidateParameters(tagId);

            return new AprilTag(id)
            {
                TagId = tagId,
            };
        }

        private static void ValidateParameters(string tagId)
        {
            // Only null and "" are refused, so a tag id made of spaces still passes.
            if (string.IsNullOrEmpty(tagId))
            {
                throw new ArgumentNullException(nameof(tagId));
            }
        }
    }
}
