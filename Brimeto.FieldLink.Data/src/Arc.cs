/*
 * Describes an arc through three DesignPoints, a start, an end and an arc point, and holds each
 * one both as a navigation property and as a serialized Guid. The Create factories check all three
 * points for null and copy only their Id values, so the DesignPoint references stay unset.
 * IsCircle is stored as given.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    public class Arc : DataEntity
    {
        public Arc()
        {
        }

        [JsonConstructor]
        public Arc(Guid id)
            : base(id)
        {
        }

        public DesignPoint? StartPoint { get; internal set; }

        /// <summary>
        /// JsonInclude lets System.Text.Json read and write this id even though its setter is
        /// internal; ArcPointId and EndPointId work the same way.
        /// </summary>
        [JsonInclude]
        public Guid StartPointId { get; internal set; }

        public DesignPoint? ArcPoint { get; internal set; }

        [JsonInclude]
        public Guid ArcPointId { get; internal set; }

        public DesignPoint? EndPoint { get; internal set; }

        [JsonInclude]
        public Guid EndPointId { get; internal set; }

        public bool IsCircle { get; set; }

        /// <summary>
        /// The arguments come in start, end, arc order, which differs from the property order of
        /// start, arc, end. Swapping endPoint and arcPoint would store the wrong ids without any
        /// error.
        /// </summary>
        public static Arc Create(DesignPoint startPoint, DesignPoint endPoint, DesignPoint arcPoint, bool isCircle = false)
        {
            if (startPoint == null)
            {
                throw new ArgumentNullException(nameof(startPoint));
            }

            if (endPoint == null)
            {
                throw new ArgumentNullException(nameof(endPoint));
            }

            if (arcPoint == null)
            {
                throw new ArgumentNullException(nameof(arcPoint));
            }

            return new Arc
            {
                StartPointId = startPoint.Id,
                EndPointId = endPoint.Id,
                ArcPointId = arcPoint.Id,
                IsCircle = isCircle,
            };
        }

        /// <summary>
        /// Runs the same null checks as the overload above, and the given id goes straight to the
        /// base constructor.
        /// </summary>
        public static Arc Create(Guid id, DesignPoint startPoint, DesignPoint endPoint, DesignPoint arcPoint, bool isCircle = false)
        {
            if (startPoint == null)
            {
                throw new ArgumentNullException(nameof(startPoint));
            }

            if (endPoint == null)
            {
                throw new ArgumentNullException(nameof(endPoint));
            }

            if (arcPoint == null)
            {
                throw new ArgumentNullException(nameof(arcPoint));
            }

            return new Arc(id)
            {
                StartPointId = startPoint.Id,
                EndPointId = endPoint.Id,
                ArcPointId = arcPoint.Id,
                IsCircle = isCircle,
            };
        }
    }
}
