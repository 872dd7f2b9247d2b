/*
 * Internal list of Revit unit categories such as length, area and piping quantities, valued 0 to
 * 14.
 */
namespace ObroLix.HELPERS.Extensions
{
	internal enum RevitUnitType
	{
		Angle,
		Area,
		HVAC_Density,
		Length,
		Mass,
		MassPerUnitArea,
		MassPerUnitLength,
		Number,
		PipeSize,
		Piping_Density,
		Piping_Flow,
		Piping_Pressure,
		Piping_Velocity,
		Piping_Volume,
		Weight
	}
}
