/*
 * Formats doubles as text and parses them back by unit type, and reports whether metric is in use.
 */
namespace ObroLix.HELPERS
{
	internal interface IUnitFormatter
	{
		#region vprInterface_1
		bool IsMetric();

		string Display(double value, UnitType uUnits);

		double ReadVal(string value, UnitType uUnits);
		#endregion
	}
}
