/*
 * Represents a straight segment between two DesignPoints, kept both as navigation properties and
 * as Guid ids. The Create factories refuse a null start or end point and copy only their Id
 * values, so StartPoint and EndPoint remain null after creation. Nothing prevents both ends from
 * being the same point.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class Line : DataEntity
    {
        public Line()
        {
        }

        [JsonConstructor]
        public Line(Guid id)
            : base(id)
        {
        }

        public DesignPoint? StartPoint { get; internal set; }

        /// <summary>
        /// JsonInclude lets the serializer write and restore this id despite the internal setter;
        /// the same holds for EndPointId.
        /// </summary>
        [JsonInclude]
        public Guid StartPointId { get; internal set; }

        public DesignPoint? EndPoint { get; internal set; }

        [JsonInclude]
        public Guid EndPointId { get; internal set; }

        public static Line Create(DesignPoint startPoint, DesignPoint endPoint)
        {
            if (startPoint == null)
            {
                throw new ArgumentNullException(nameof(startPoint));
            }

            if (endPoint == null)
            {
                throw new ArgumentNullException(nameof(endPoint));
            }

            return new Line
            {
                StartPointId = startPoint.Id,
                EndPointId = endPoint.Id,
            };
        }

        /// <summary>
        /// Runs the same null checks as above, and the given id goes to the base constructor.
        /// </summary>
        public static Line Create(Guid id, DesignPoint startPoint, DesignPoint endPoint)
        {
            if (startPoint == null)
            {
                throw new ArgumentNullException(nameof(startPoint));
            }

            if (endPoint == null)
            {
                throw new ArgumentNullException(nameof(endPoint));
            }

            return new Line(id)
            {
                StartPointId = startPoint.Id,
                EndPointId = endPoint.Id,
            };
        }
    }
}
