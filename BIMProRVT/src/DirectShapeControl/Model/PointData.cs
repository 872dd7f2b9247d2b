/*
 * Holds one point record with name, description, status, layer, export date and three custom text
 * fields.
 */
using Newtonsoft.Json;
using System.Numerics;

namespace DirectShapeControl.Model {
	public class PointData {
		public int Id { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string Status { get; set; }

		public Vector3 Point { get; set; }

		public string ExportedDate { get; set; }

		public string Layer { get; set; }

		public string CustomParameter1 { get; set; }

		public string CustomParameter2 { get; set; }

		public string CustomParameter3 { get; set; }
		
		public bool IsActive { get; set; } = true;

		public PointData() { }

		/// <summary>
		/// Stores the abbreviation argument in Layer and sets ExportedDate and the custom fields to
		/// empty strings, which the parameterless constructor leaves null; IsActive stays true
		/// unless set afterwards.
		/// </summary>
		public PointData( int id, string name, string description, string status, Vector3 point, string abbreviation ) {

			Id = id;
			Name = name;

			Description = description;

			Status = status;

			Point = point;

			ExportedDate = string.Empty;

			Layer = abbreviation;

			CustomParameter1 = string.Empty;

			CustomParameter2 = string.Empty;

			CustomParameter3 = string.Empty;
		}
	}
}
