/*
 * Stores one vertex of a Boundary as X, Y, Z with an Order value, and ties it to its boundary by
 * BoundaryId. Both Create factories check only that boundary is non-null; the coordinates and
 * order are stored as given.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class BoundaryPoint : DataEntity
    {
        public BoundaryPoint()
        {
        }

        [JsonConstructor]
        public BoundaryPoint(Guid id)
            : base(id)
        {
        }

        /// <summary>
        /// JsonInclude keeps this internal-set id in serialized output and restores it on read.
        /// </summary>
        [JsonInclude]
        public Guid BoundaryId { get; internal set; }

        /// <summary>
        /// Not checked for gaps or duplicates, so the sequence of points depends on callers
        /// supplying distinct values.
        /// </summary>
        public int Order { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static BoundaryPoint Create(double x, double y, double z, int order, Boundary boundary)
        {
            if (boundary == null)
            {
                throw new ArgumentNullException(nameof(boundary));
            }

            return new BoundaryPoint
            {
                X = x,
                Y = y,
                Z = z,
                Order = order,
                BoundaryId = boundary.Id,
            };
        }

        public static BoundaryPoint Create(Guid id, double x, double y, double z, int order, Boundary boundary)
        {
            if (boundary == null)
            {
                throw new ArgumentNullException(nameof(boundary));
            }

            return new BoundaryPoint(id)
            {
                X = x,
                Y = y,
                Z = z,
                Order = order,
                BoundaryId = boundary.Id,
            };
        }
    }
}
