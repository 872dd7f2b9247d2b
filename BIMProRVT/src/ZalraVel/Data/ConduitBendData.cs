
/*
 * Carries the bend figures for one conduit item as nullable values, so a parameter that was not
 * read stays null rather than zero. It is visible only inside this assembly.
 */
namespace ZalraVel.Data
{
	internal class ConduitBendData : IConduitBendData
	{
		public int? RevitItemId { get; set; }
		public int? TypeId { get; set; }
		public double? BendAngle_1 { get; set; }
		public double? BendDeduct { get; set; }
		public double? BendDimA { get; set; }
		public double? BendDimB { get; set; }
		public double? BendDimC { get; set; }
		public double? BendDimD { get; set; }
		public double? BendDimE { get; set; }
		public double? BendMark1 { get; set; }
		public double? BendMark2 { get; set; }
		public double? BendMark3 { get; set; }
		public double? BendMark4 { get; set; }
		public string BendBenderType { get; set; }
	}
}
