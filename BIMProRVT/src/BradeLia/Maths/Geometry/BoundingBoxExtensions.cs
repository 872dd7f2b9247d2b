using System.Numerics;

using BradeLia.Maths.Units;

namespace BradeLia.Maths.Geometry
{
	public static class BoundingBoxExtensions
	{
		/// <summary>
		/// The axis-aligned cube centred on the point whose sides are <paramref name="size"/> long
		/// (in feet, the units of the model's points).
		/// </summary>
		public static BoundingBox GetBoundingBox(this Vector3 center, Length size)
		{
			var half = new Vector3((float)(size[LengthUnits.DecimalFeet] / 2));
			return new BoundingBox(center - half, center + half);
		}
	}
}
