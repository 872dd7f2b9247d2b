/*
 * Describes a station with a SetUpType, a Flags value, nullable X, Y and Z, an HI value, an owning
 * Layer and its MeasuredPoints. Two of the four Create factories check layer for null, copy
 * layer.Id and stamp CreatedDate with UtcNow. The two taking createdDate call those first and then
 * overwrite the date. Every property except Description has a non-public setter, and Create fills
 * all of them but Layer and MeasuredPoints.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Brimeto.Library.Data.Core;

namespace Brimeto.FieldLink.Data
{
    /// <summary>
    /// The values run from 1 to 4 without a [Flags] attribute, so each is a single choice. OR-ing
    /// Default (1) and IsVertical (2) would give 3, the same value as IsGNSS.
    /// </summary>
    public enum Flags
    {
        Default = 1,
        IsVertical = 2,
        IsGNSS = 3,
        IsLastStation = 4,
    }

    /// <summary>
    /// Should match 'Location/Setup Grid' named a combination of the following three
    /// Field-Link Collector module modules: Set Up Anywhere, Set Up Grid, and Set Up Control Data.
    /// </summary>
    public enum SetUpType
    {
        /// <summary>
        /// OverPoint is 0 and so is the default; the rest follow in order up to LOCATION_END at 7.
        /// </summary>
        OverPoint = 0,
        Anywhere,
        NoData,
        SightNorth,
        Component,
        Grid,
        AngleOnly,
        LOCATION_END,
    }

    public class Station : DataEntity
    {
        public Station()
        {
        }

        [JsonConstructor]
        public Station(Guid id)
            : base(id)
        {
        }

        public DateTime CreatedDate { get; internal set; }

        public string Description { get; set; }

        public Flags Flags { get; internal set; }

        public double HI { get; internal set; }

        /// <summary>
        /// Protected rather than internal, so only Station or a subclass can assign it; it is also
        /// kept out of JSON.
        /// </summary>
        [JsonIgnore]
        public Layer Layer { get; protected set; }

        public Guid LayerId { get; internal set; }

        public string Name { get; internal set; }

        public SetUpType SetUpType { get; internal set; }

        /// <summary>
        /// Nullable, and Create stores null as given, so a station may have no coordinates; HI, by
        /// contrast, always holds a number.
        /// </summary>
        public double? X { get; internal set; }

        public double? Y { get; internal set; }

        public double? Z { get; internal set; }

        public IEnumerable<MeasuredPoint> MeasuredPoints { get; protected set; }

        /// <summary>
        /// description defaults to an empty string, not null; name is stored unchecked.
        /// </summary>
        public static Station Create(string name, SetUpType setUpType, Flags flags, double? x, double? y, double? z, double hI, Layer layer, string description = "")
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            return new Station
            {
                Name = name,
                SetUpType = setUpType,
                Flags = flags,
                X = x,
                Y = y,
                Z = z,
                HI = hI,
                LayerId = layer.Id,
                Description = description,
                CreatedDate = DateTime.UtcNow,
            };
        }

        /// <summary>
        /// Delegates to the overload above, keeping its layer check, and then swaps the UtcNow
        /// stamp for createdDate.
        /// </summary>
        public static Station Create(string name, SetUpType setUpType, Flags flags, double? x, double? y, double? z, double hI, Layer layer, DateTime createdDate, string description = "")
        {
            var station = Create(name, setUpType, flags, x, y, z, hI, layer, description);
            station.CreatedDate = createdDate;
            return station;
        }

        public static Station Create(Guid id, string name, SetUpType setUpType, Flags flags, double? x, double? y, double? z, double hI, Layer layer, string description = "")
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            return new Station(id)
            {
                Name = name,
                SetUpType = setUpType,
                Flags = flags,
                X = x,
                Y = y,
                Z = z,
                HI = hI,
                LayerId = layer.Id,
                Description = description,
                CreatedDate = DateTime.UtcNow,
            };
        }

        public static Station Create(Guid id, string name, SetUpType setUpType, Flags flags, double? x, double? y, double? z, double hI, Layer layer, DateTime createdDate, string description = "")
        {
            var station = Create(id, name, setUpType, flags, x, y, z, hI, layer, description);
            station.CreatedDate = createdDate;
            return station;
        }
    }
}
