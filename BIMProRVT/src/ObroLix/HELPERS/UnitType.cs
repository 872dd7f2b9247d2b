/*
 * Quantity kinds passed to IUnitFormatter's Display and ReadVal, with explicit values 0 to 14.
 */
namespace ObroLix.HELPERS
{
	internal enum UnitType
	{
		PipeLength = 0,
		Length = 1,
		LengthInches = 2,
		Weight = 3,
		Diameter = 4,
		Pressure = 5,
		Volume = 6,
		Flow = 7,
		Velocity = 8,
		Density = 9,
		Area = 10,
		PipeSize = 11,
		Number = 12,
		Kfactor = 13,
		Angle = 14,
	}
}
