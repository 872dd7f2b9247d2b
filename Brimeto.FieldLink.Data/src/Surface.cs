/*
 * Defines a surface for one Boundary. It holds a DefinitionType with optional grid intervals or a
 * point count, a PathType, tolerance settings, an Origin with XVector, YVector and ZVector, and
 * its SurfacePoints. Every Create overload funnels into Create(Boundary), which checks the
 * boundary, sets the defaults and stamps CreatedDate. The other overloads then overwrite Id,
 * CreatedDate or both.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;
using Brimeto.Library.Data.Geometry;

namespace Brimeto.FieldLink.Data
{
    /// <summary>
    /// Meters is 0, and Create also sets it explicitly.
    /// </summary>
    public enum ToleranceUnitType
    {
        Meters,
        Feet,
        Feet_inch_1_4,
        Feet_inch_1_8,
        Feet_inch_1_16,
        Inches_1_4,
        Inches_1_8,
        Inches_1_16,
        Millimeters,
        Centimeters,
    }

    public enum CollectionType
    {
        /// <summary>
        /// Collection type automatically collects the points defined in the surface
        /// </summary>
        Automatic,
        /// <summary>
        /// Collection type manually collects the points defined in the surface
        /// </summary>
        Manual,
    }

    public enum DefinitionType
    {
        Grid,
        MaxPoints,
    }

    public enum PathType
    {
        LowerLeftUp,
        LowerLeftRight,
        UpperRightDown,
        UpperRightLeft,
        UpperLeftDown,
        UpperLeftRight,
        LowerRightUp,
        LowerRightLeft,
    }

    public class Surface : DataEntity
    {
        public Surface()
        {
        }

        [JsonConstructor]
        public Surface(Guid id)
            : base(id)
        {
        }

        public Guid BoundaryId { get; internal set; }

        /// <summary>
        /// Create sets DateTime.MaxValue here rather than leaving the default, so a new surface
        /// carries that value until a collection date is assigned.
        /// </summary>
        public DateTime CollectedDate { get; set; }

        public CollectionType CollectionType { get; set; }

        public DateTime CreatedDate { get; internal set; }

        public DefinitionType DefinitionType { get; set; }

        /// <summary>
        /// Create leaves both grid intervals, InToleranceWidth and ReferenceElevation null and
        /// NumberOfPoints at 0, even though it picks DefinitionType.MaxPoints.
        /// </summary>
        public double? GridIntervalH { get; set; }

        public double? GridIntervalV { get; set; }

        public double? InToleranceWidth { get; set; }

        public bool IsVertical { get; set; }

        public int NumberOfPoints { get; set; }

        /// <summary>
        /// Create fills Origin with Vector.Zero and the three axis properties with Vector.XAxis,
        /// YAxis and ZAxis.
        /// </summary>
        public Vector Origin { get; set; }

        public PathType PathType { get; set; }

        public double? ReferenceElevation { get; set; }

        public ToleranceUnitType ToleranceUnitType { get; set; }

        public Vector XVector { get; set; }

        public Vector YVector { get; set; }

        public Vector ZVector { get; set; }

        public IEnumerable<SurfacePoint> SurfacePoints { get; internal set; }

        public static Surface Create(Boundary boundary)
        {
            if (boundary == null)
            {
                throw new ArgumentNullException(nameof(boundary));
            }

            return new Surface()
            {
                BoundaryId = boundary.Id,
                CreatedDate = DateTime.UtcNow,
                CollectedDate = DateTime.MaxValue,
                ToleranceUnitType = ToleranceUnitType.Meters,
                CollectionType = CollectionType.Automatic,
                DefinitionType = DefinitionType.MaxPoints,
                PathType = PathType.UpperLeftRight,
                Origin = Vector.Zero,
                XVector = Vector.XAxis,
                YVector = Vector.YAxis,
                ZVector = Vector.ZAxis,
            };
        }

        public static Surface Create(Boundary boundary, DateTime createdDate)
        {
            var surface = Create(boundary);
            surface.CreatedDate = createdDate;
            return surface;
        }

        /// <summary>
        /// Unlike the other entity types, this builds through the parameterless constructor and
        /// then assigns Id, so it needs Id to have a setter reachable from here.
        /// </summary>
        public static Surface Create(Guid id, Boundary boundary)
        {
            var surface = Create(boundary);
            surface.Id = id;
            return surface;
        }

        /// <summary>
        /// Chains Create(id, boundary) into Create(boundary), so the boundary check runs once and
        /// the id is set before createdDate replaces the UtcNow stamp.
        /// </summary>
        public static Surface Create(Guid id, Boundary boundary, DateTime createdDate)
        {
            var surface = Create(id, boundary);
            surface.CreatedDate = createdDate;
            return surface;
        }
    }
}
