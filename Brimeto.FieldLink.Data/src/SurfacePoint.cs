/*
 * Stores one point of a Surface by X, Y and Z, alongside optional collected coordinates and a
 * ToleranceStatus. Both Create factories require a non-null surface and copy its Id. They start
 * the point uncollected with status NotCalculated.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    /// <summary>
    /// Numbered explicitly from 0, so NotCalculated is also the default value.
    /// </summary>
    public enum ToleranceStatus
    {
        NotCalculated = 0,
        Low = 1,
        InTolerance = 2,
        High = 3,
    }

    public class SurfacePoint : DataEntity
    {
        public SurfacePoint()
        {
        }

        [JsonConstructor]
        public SurfacePoint(Guid id)
            : base(id)
        {
        }

        public bool Collected { get; set; }

        /// <summary>
        /// Nullable and left null by Create; they hold values only once something assigns them,
        /// independently of the Collected flag.
        /// </summary>
        public double? CollectedX { get; set; }

        public double? CollectedY { get; set; }

        public double? CollectedZ { get; set; }

        /// <summary>
        /// Create does not take an order, so every new point has Order 0 until it is set.
        /// </summary>
        public int Order { get; set; }

        public Guid SurfaceId { get; set; }

        public ToleranceStatus ToleranceStatus { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static SurfacePoint Create(double x, double y, double z, Surface surface)
        {
            if (surface == null)
            {
                throw new ArgumentNullException(nameof(surface));
            }

            return new SurfacePoint()
            {
                X = x,
                Y = y,
                Z = z,
                SurfaceId = surface.Id,
                Collected = false,
                ToleranceStatus = ToleranceStatus.NotCalculated,
            };
        }

        public static SurfacePoint Create(Guid id, double x, double y, double z, Surface surface)
        {
            if (surface == null)
            {
                throw new ArgumentNullException(nameof(surface));
            }

            return new SurfacePoint(id)
            {
                X = x,
                Y = y,
                Z = z,
                SurfaceId = surface.Id,
                Collected = false,
                ToleranceStatus = ToleranceStatus.NotCalculated,
            };
        }
    }
}
