/*
 * Internal list of Revit display unit names, from decimal feet to square feet; values are
 * implicit, running 0 to 15.
 */
namespace ObroLix.HELPERS.Extensions
{
	internal enum RevitDisplayUnitType
	{
		DecimalFeet,
		DecimalInches,
		FeetPerSecond,
		FractionalFootInches,
		FractionalInches,
		Gallons,
		GallonsPerMinute,
		KilogramsMass,
		KilogramsMassPerSquareMeter,
		Millimeters,
		PoundsForce,
		PoundsForcePerSquareInch,
		PoundsMass,
		PoundsMassPerCubicFoot,
		PoundsMassPerSquareFoot,
		SquareFeet
	}
}
