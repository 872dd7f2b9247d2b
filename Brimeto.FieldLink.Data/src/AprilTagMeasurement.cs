/*
 * Links an AprilTag to a DesignPoint by their ids and records a LocationType for the pair, stored
 * as an int. Both Create overloads run ValidateParameters before building the object, and the
 * overload taking an id also refuses the default Guid. The AprilTag and DesignPoint navigation
 * properties are skipped by JSON, so a serialized measurement carries only the ids.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public enum LocationType
    {
        /// <summary>
        /// Unknown is -1, so the named positions count up from 0: TopLeft is 0 and Center is 4.
        /// </summary>
        Unknown = -1,

        TopLeft,

        TopRight,

        BottomRight,

        BottomLeft,

        Center,
    }

    public class AprilTagMeasurement : DataEntity
    {
        public AprilTagMeasurement()
        {
        }

        [JsonConstructor]
        public AprilTagMeasurement(Guid id)
            : base(id)
        {
        }

        public Guid DesignPointId { get; set; }

        public Guid AprilTagId { get; set; }

        [JsonIgnore]
        public AprilTag? AprilTag { get; set; }

        /// <summary>
        /// Holds the enum's integer value; for example, LocationType.BottomRight is stored as 2. A
        /// value assigned here directly is not checked against the enum.
        /// </summary>
        public int LocationType { get; set; }

        [JsonIgnore]
        public DesignPoint? DesignPoint { get; set; }

        public static AprilTagMeasurement Create(Guid aprilTagId, Guid designPointId, LocationType locationType)
        {
            ValidateParameters(aprilTagId, designPointId, locationType);

            return new AprilTagMeasurement
            {
                AprilTagId = aprilTagId,
                DesignPointId = designPointId,
                LocationType = (int)locationType,
            };
        }

        public static AprilTagMeasurement Create(Guid id, Guid aprilTagId, Guid designPointId, LocationType locationType)
        {
            if (id == default)
            {
                throw new ArgumentNullException(nameof(id));
            }

            ValidateParameters(aprilTagId, designPointId, locationType);

            return new AprilTagMeasurement(id)
            {
                AprilTagId = aprilTagId,
                DesignPointId = designPointId,
                LocationType = (int)locationType,
            };
        }

        private static void ValidateParameters(Guid aprilTagId, Guid designPointId, LocationType locationType)
        {
            if (aprilTagId == default)
            {
                throw new ArgumentNullException(nameof(aprilTagId));
            }

            if (designPointId == default)
            {
                throw new ArgumentNullException(nameof(designPointId));
            }

            // IsDefined accepts every named member, Unknown included, but rejects a cast such as
            // (LocationType)7.
            if (!Enum.IsDefined(typeof(LocationType), locationType))
            {
                throw new ArgumentOutOfRangeException(nameof(locationType));
            }
        }
    }
}
