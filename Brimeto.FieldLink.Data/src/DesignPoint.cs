/*
 * Defines a design point with coordinates, a Layer, a PointType and a PointSourceType, plus links
 * to attributes, an AprilTag measurement and a property record. The two Create factories require a
 * non-null layer, copy its Id into LayerId and stamp CreatedDate with the current UTC time. They
 * default the type to Design and the source to None. Name and description are not validated, so
 * either may be null.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    /// <summary>
    /// Numbering starts at 1, and AprilTag follows SetupLinked as 5. A DesignPoint made by a
    /// constructor without setting PointType therefore holds 0, which matches no member.
    /// </summary>
    public enum PointType
    {
        /// <summary>
        /// Design point type
        /// </summary>
        Design = 1,
        /// <summary>
        /// Control point type
        /// </summary>
        Control = 2,
        /// <summary>
        /// Arc point type
        /// </summary>
        Arc = 3,
        /// <summary>
        /// Point associated with the Set Up Grid location method.
        /// </summary>
        SetupLinked = 4,
        /// <summary>
        /// This point is an April Tag.
        /// </summary>
        AprilTag,
    }

    /// <summary>
    /// None is 0, so it is the property's default; TotalStation is 1 and AprilTag is 2.
    /// </summary>
    public enum PointSourceType
    {
        None = 0,

        /// <summary>
        /// Total Stationed Point.
        /// </summary>
        TotalStation,

        /// <summary>
        /// This point is a result of AprilTag processing.
        /// </summary>
        AprilTag,
    }

    public class DesignPoint : DataEntity
    {
        public DesignPoint()
        {
        }

        [JsonConstructor]
        public DesignPoint(Guid id)
            : base(id)
        {
        }

        public string Description { get; set; }

        /// <summary>
        /// Excluded from JSON, so only LayerId is serialized; Create also leaves this reference
        /// null.
        /// </summary>
        [JsonIgnore]
        public Layer Layer { get; internal set; }

        public Guid LayerId { get; set; }

        public string Name { get; set; }

        public PointType PointType { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        /// <summary>
        /// Set once by Create from DateTime.UtcNow, and read-only outside the assembly.
        /// </summary>
        public DateTime CreatedDate { get; internal set; }

        public PointSourceType PointSourceType { get; set; }

        public IEnumerable<Attribute> Attributes { get; internal set; }

        /// <summary>
        /// Skipped by JSON while DesignPointProperty below is not, so a serialized point may
        /// include its property record but never its measurement.
        /// </summary>
        [JsonIgnore]
        public AprilTagMeasurement? AprilTagMeasurement { get; internal set; }

        public DesignPointProperty? DesignPointProperty { get; internal set; }

        public static DesignPoint Create(string name, double x, double y, double z, Layer layer, string? description = null, PointType pointType = PointType.Design, PointSourceType pointSourceType = PointSourceType.None)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            return new DesignPoint
            {
                Name = name,
                X = x,
                Y = y,
                Z = z,
                LayerId = layer.Id,
                PointType = pointType,
                Description = description,
                CreatedDate = DateTime.UtcNow,
                PointSourceType = pointSourceType,
            };
        }

        public static DesignPoint Create(Guid id, string name, double x, double y, double z, Layer layer, string? description = null, PointType pointType = PointType.Design, PointSourceType pointSourceType = PointSourceType.None)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            return new DesignPoint(id)
            {
                Name = name,
                X = x,
                Y = y,
                Z = z,
                LayerId = layer.Id,
                PointType = pointType,
                Description = description,
                CreatedDate = DateTime.UtcNow,
                PointSourceType = pointSourceType,
            };
        }
    }
}
