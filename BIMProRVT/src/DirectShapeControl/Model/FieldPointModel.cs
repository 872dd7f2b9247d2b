/*
 * Stores a numbered point with an active flag and converts it to a PointData record, using a zero
 * vector when the point is unset.
 */
using BradeLia.Net.Extensions.System_Classes;
using Newtonsoft.Json;
using System.Numerics;

namespace DirectShapeControl.Model {
	public class FieldPointModel {
		public int Id { get; set; }

		/// <summary>
		/// Starts as NaN on all three axes and is not serialized, so a deserialized point stays
		/// invalid until Point is assigned.
		/// </summary>
		[JsonIgnore]
		public Vector3 Point { get; set; } = new Vector3( float.NaN, float.NaN, float.NaN );

		public bool IsActive { get; set; } = true;

		public bool IsValid => !( float.IsNaN( Point.X ) ||
						 float.IsNaN( Point.Y ) ||
						 float.IsNaN( Point.Z ) );

		public FieldPointModel() {
			Id = -1;
		}
		public FieldPointModel( int id, Vector3 point ) {
			Id = id;
			Point = point;
		}
		public FieldPointModel( FieldPointModel copy ) {
			copy.ThrowIfNull( nameof( copy ) );
			Id = copy.Id;
			Point = copy.Point;
			IsActive = copy.IsActive;
		}

		public FieldPointModel Clone() {
			return new FieldPointModel( this );
		}

		public PointData ToPointData( string description, string layer ) {
			var pointData = new PointData( Id, string.Empty, description,
				string.Empty, IsValid ? Point : Vector3.Zero, layer ) { 
				IsActive = IsActive};
			return pointData;
		}
	}
}
