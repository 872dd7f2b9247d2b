/*
 * Maps a JSON coordinate record (position, direction, size, end type and connector flag) onto
 * nullable properties through Newtonsoft.Json. It also offers distance, tolerance-based equality
 * and conversion to a single-precision System.Numerics vector. Equality needs X on both sides, and
 * distance needs all three coordinates on both sides. The connector flag is read and written as an
 * integer but held as a bool.
 */
using Newtonsoft.Json;
using System;
using System.Numerics;
using BradeLia.Fab.Authentication;

namespace Elements
{
    public class CoordinateModel : IGenericCoordinate
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "diameter")]
        public double? Diameter { get; set; }

        /// <summary>
        /// The converter is given the MovedRevitVerticesUpdateDimensions lock as its argument, so
        /// IgnoreIfFeatureLockedConverter, not default handling, decides how end_type_id is
        /// serialized.
        /// </summary>
        [JsonProperty(PropertyName = "end_type_id")]
        [JsonConverter(typeof(IgnoreIfFeatureLockedConverter), FeatureLocks.MovedRevitVerticesUpdateDimensions)]
        public int? EndTypeId { get; set; }

        [JsonProperty(PropertyName = "geometry")]
        public GeometryModel GeometryModel { get; set; }

        /// <summary>
        /// Falls back to the origin when any of X, Y or Z is null, so here a missing coordinate
        /// looks the same as a real (0,0,0). Values are narrowed to float.
        /// </summary>
        [JsonIgnore]
        public Vector3 VectorCoordinate => this.AsVector3() ?? Vector3.Zero;

        /// <summary>
        /// This is the JSON form of IsConnector: the getter always yields 0 or 1, never null.
        /// </summary>
        [JsonProperty(PropertyName = "is_connector")]
        public int? IsConnector_Int
        {
            get { return Convert.ToInt32(IsConnector); }
            set
            {
                // Null reads as false and any nonzero value as true; for example, 2 becomes true
                // and is then written back as 1.
                this.IsConnector = value.HasValue ? Convert.ToBoolean(value.Value) : false;
            }
        }

        [JsonIgnore]
        public bool IsConnector { get; set; }

        [JsonProperty(PropertyName = "length")]
        public double? Length { get; set; }

        [JsonProperty(PropertyName = "shape")]
        public string Shape { get; set; }

        [JsonProperty(PropertyName = "width")]
        public double? Width { get; set; }

        [JsonProperty(PropertyName = "x")]
        public double? X { get; set; }

        [JsonProperty(PropertyName = "y")]
        public double? Y { get; set; }

        [JsonProperty(PropertyName = "z")]
        public double? Z { get; set; }

        [JsonProperty(PropertyName = "direction_x")]
        public double? Direction_X { get; set; }

        [JsonProperty(PropertyName = "direction_y")]
        public double? Direction_Y { get; set; }

        [JsonProperty(PropertyName = "direction_z")]
        public double? Direction_Z { get; set; }

       

        public CoordinateModel() { }



        /// <summary>
        /// Euclidean distance; for example, (0,0,0) to (3,4,0) gives 5. It returns 0 when other is
        /// null or any coordinate on either side is missing, so a result of 0 does not prove the
        /// points coincide.
        /// </summary>
        public double DistanceTo(CoordinateModel other)
        {
            if (other == null || !this.X.HasValue || !this.Y.HasValue || !this.Z.HasValue || !other.X.HasValue || !other.Y.HasValue || !other.Z.HasValue)
            {
                return 0;
            }

            return Math.Sqrt( Math.Pow(this.X.Value - other.X.Value, 2) + Math.Pow(this.Y.Value - other.Y.Value, 2) + Math.Pow(this.Z.Value - other.Z.Value, 2)  );
        }

        public override bool Equals(object obj)
        {
            var rhs = obj as CoordinateModel;
            if (rhs == null)
            {
                return false;
            }

            // Compares positions through IsEquivalentTo, which decides on X, Y and Z only.
            return IsEquivalentTo(rhs.X, rhs.Y, rhs.Z, rhs.IsConnector);
        }

        public bool IsEquivalentTo(double? x, double? y, double? z, bool isConnector)
        {
            // A missing X on either side returns false, even when both are missing.
            if (!X.HasValue || !x.HasValue)
            {
                return false;
            }

            // X must match within 1e-9. Y and Z must be either both missing or both present and
            // within 1e-9; for example, Z values 1.0 and 1.0000000005 count as equal.
            return Math.Abs(X.Value - x.Value) <= 1e-9
                && IsNearlyEqual(Y, y)
                && IsNearlyEqual(Z, z);
        }

        private static bool IsNearlyEqual(double? left, double? right)
        {
            return left.HasValue == right.HasValue && (!left.HasValue || Math.Abs(left.Value - right.Value) <= 1e-9);
        }

        /// <summary>
        /// The hash uses only whether X, Y and Z are present, since Equals compares their values
        /// within a tolerance.
        /// </summary>
        public override int GetHashCode()
        {
            // Equal objects always have X present and the same presence of Y and Z, so they share
            // one of the values 1, 3, 5 or 7.
            return (this.X.HasValue ? 1 : 0) + (this.Y.HasValue ? 2 : 0) + (this.Z.HasValue ? 4 : 0);
        }


    }

    static class CoordinateModelExtensions
    {
        /// <summary>
        /// Returns null unless all three coordinates exist.
        /// </summary>
        public static Vector3? AsVector3(this CoordinateModel coordinateModel)
        {
            if (coordinateModel == null || !coordinateModel.X.HasValue || !coordinateModel.Y.HasValue || !coordinateModel.Z.HasValue)
            {
                return null;
            }
            return new System.Numerics.Vector3((float)coordinateModel.X.Value, (float)coordinateModel.Y.Value, (float)coordinateModel.Z.Value);
        }
    }
}
