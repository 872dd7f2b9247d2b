/*
 * Records a point tied to a Station and a DesignPoint, with coordinates, the values HA, HR, SD, VA
 * and PPM, and a MeasuredPointType and GenerationType. Two of the four Create factories check that
 * designPoint and station are non-null, copy their ids and stamp CreatedDate with UtcNow. The two
 * overloads taking createdDate call those first and then overwrite the timestamp. Name,
 * coordinates and both ids have internal setters, so outside code fixes them only through Create.
 */
using System;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, so UNDEFINED is the default for a
    /// MeasuredPoint built without Create, and APP_TYPE_END is 8.
    /// </summary>
    public enum GenerationType
    {
        UNDEFINED,
        H_LAYOUT,
        V_LAYOUT,
        AS_BUILT,
        COLLECTED_POINT,
        STATION_SETUP,
        COLLECTED_LINE_POINT,
        PLANE_LAYOUT,
        APP_TYPE_END,
    }

    /// <summary>
    /// Measured is 0 and is the default; Backsight through Archive follow as 1 to 4.
    /// </summary>
    public enum MeasuredPointType
    {
        // Measurement types
        Measured = 0,
        Backsight,
        Reference,
        Verified,
        Archive,
    }

    public class MeasuredPoint : DataEntity
    {
        public MeasuredPoint()
        {
        }

        [JsonConstructor]
        public MeasuredPoint(Guid id)
            : base(id)
        {
        }

        /// <summary>
        /// No Create overload sets this, so it stays null until assigned.
        /// </summary>
        public double? BenchmarkOffset { get; set; }

        /// <summary>
        /// Holds the UTC time of creation unless a createdDate overload replaces it; the supplied
        /// value is stored without conversion, whatever its DateTimeKind.
        /// </summary>
        public DateTime CreatedDate { get; internal set; }

        public string? Description { get; set; }

        /// <summary>
        /// Ignored by JSON and left null by Create; DesignPointId below carries the link.
        /// </summary>
        [JsonIgnore]
        public DesignPoint? DesignPoint { get; internal set; }

        public Guid DesignPointId { get; internal set; }

        public GenerationType GenerationType { get; set; }

        public double HA { get; set; }

        /// <summary>
        /// Create also leaves this null, while HA, SD, VA and PPM start at 0.
        /// </summary>
        public double? HR { get; set; }

        public MeasuredPointType MeasuredPointType { get; set; }

        public string Name { get; internal set; }

        public double PPM { get; set; }

        public double SD { get; set; }

        public Guid StationId { get; internal set; }

        public double VA { get; set; }

        public double X { get; internal set; }

        public double Y { get; internal set; }

        public double Z { get; internal set; }

        public static MeasuredPoint Create(string name, double x, double y, double z, MeasuredPointType measuredPointType, GenerationType generationType, DesignPoint designPoint, Station station)
        {
            if (designPoint == null)
            {
                throw new ArgumentNullException(nameof(designPoint));
            }

            if (station == null)
            {
                throw new ArgumentNullException(nameof(station));
            }

            return new MeasuredPoint
            {
                Name = name,
                X = x,
                Y = y,
                Z = z,
                MeasuredPointType = measuredPointType,
                GenerationType = generationType,
                DesignPointId = designPoint.Id,
                StationId = station.Id,
                CreatedDate = DateTime.UtcNow,
            };
        }

        /// <summary>
        /// Runs the full overload, including its null checks, and then replaces the UtcNow stamp
        /// with createdDate.
        /// </summary>
        public static MeasuredPoint Create(string name, double x, double y, double z, MeasuredPointType measuredPointType, GenerationType generationType, DesignPoint designPoint, Station station, DateTime createdDate)
        {
            var measuredPoint = Create(name, x, y, z, measuredPointType, generationType, designPoint, station);
            measuredPoint.CreatedDate = createdDate;
            return measuredPoint;
        }

        public static MeasuredPoint Create(Guid id, string name, double x, double y, double z, MeasuredPointType measuredPointType, GenerationType generationType, DesignPoint designPoint, Station station)
        {
            if (designPoint == null)
            {
                throw new ArgumentNullException(nameof(designPoint));
            }

            if (station == null)
            {
                throw new ArgumentNullException(nameof(station));
            }

            return new MeasuredPoint(id)
            {
                Name = name,
                X = x,
                Y = y,
                Z = z,
                MeasuredPointType = measuredPointType,
                GenerationType = generationType,
                DesignPointId = designPoint.Id,
                StationId = station.Id,
                CreatedDate = DateTime.UtcNow,
            };
        }

        /// <summary>
        /// Follows the same two-step pattern as above, but builds through the id-taking overload.
        /// </summary>
        public static MeasuredPoint Create(Guid id, string name, double x, double y, double z, MeasuredPointType measuredPointType, GenerationType generationType, DesignPoint designPoint, Station station, DateTime createdDate)
        {
            var measuredPoint = Create(id, name, x, y, z, measuredPointType, generationType, designPoint, station);
            measuredPoint.CreatedDate = createdDate;
            return measuredPoint;
        }
    }
}
